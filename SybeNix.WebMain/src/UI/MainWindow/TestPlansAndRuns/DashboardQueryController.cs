/*
 * Builds raw SQL text for the test dashboard: result counts with percentages per result name, and
 * a list of runnable test case variants. Each method chooses a scope condition from the item type,
 * the id and a parent-hierarchy prefix. The filtered variants turn the filter's parameter
 * collection into chained Attributes subqueries plus an optional TestResult ID list. The scope and
 * criteria text is pasted by string.Format into a fixed join over containers, plans, runs, test
 * cases, variants, environments, result items and results. Single quotes in text values are
 * doubled and result IDs are parsed as integers, and nothing is executed here.
 */
using System.Globalization;
using System.Text;

using MoreLinq;

using SybeNix.Runtime.Code.BusinessLogic.Filtering;

namespace SybeNix.WebMain.UI.MainWindow.TestPlansAndRuns
{
	/// <summary>
	/// Holds no state; each call builds a fresh string from its arguments alone.
	/// </summary>
	public static class DashboardQueryController
	{
        /// <summary>
        /// Wraps only the package query, so the result equals GetQueryForPackage(id, phIds).
        /// </summary>
        internal static string GetQuery(int id, string phIds)
        {
            var sbQuery = new StringBuilder();

            // Append input parameter query for Package type
            sbQuery.Append(GetQueryForPackage(id, phIds));

            return sbQuery.ToString();
        }

        /// <summary>
        /// Counts result items per result name for active package containers in scope. A non-blank
        /// phIds widens the scope to containers whose ParentHierarchyIDs begins with it: id 5 and
        /// phIds x give p.ID = 5 OR p.ParentHierarchyIDs LIKE 'x%'.
        /// </summary>
        internal static string GetQueryForPackage(int id, string phIds)
        {
            // Unlike the other builders, the default here still restricts on p.ID, so a blank
            // phIds scopes to one container rather than to all of them.
            string inputParamQuery = "p.ID = {0} ";
            if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                {inputParamQuery = "p.ID = {0} OR p.ParentHierarchyIDs LIKE '{1}%' ";}

            // The scalar subquery repeats the outer joins and conditions without grouping, so
            // Percent is each group's share of all rows in scope. For example, 30 Passed rows out
            // of 120 gives 30 * 100.0 / 120 = 25.0, and the 100.0 keeps the division from
            // truncating. Because the result joins are LEFT OUTER, rows without a result item
            // count toward the total and form a group whose Result is NULL.
            string rawQuery = @"
                SELECT   
	                tre.Name as 'Result',      
	                COUNT(*) as 'Count',   
	                COUNT(*) * 100.0 / 
                        (SELECT COUNT(*) FROM 
                            [TestContainers] as p
	                        INNER JOIN [TestPlans] as tp ON tp.TestContainerID = p.ID
                            INNER JOIN [TestRuns] as tr ON tr.TestPlanID = tp.ID
                            INNER JOIN [RunnableTestCases] as rtc ON rtc.TestRunID = tr.ID
                            LEFT OUTER JOIN [TestCases] as tc ON tc.ID = rtc.TestCaseID
                            INNER JOIN [RunnableTestCaseVariants] as rtcv ON rtcv.RunnableTestCaseID = rtc.ID 
                            LEFT OUTER JOIN [TestEnvironments] as te ON te.ID = tr.TestEnvironmentID
                            LEFT OUTER JOIN [RunnableTestCaseResultItems] as rtcri ON rtcri.RunnableTestCaseVariantID = rtcv.ID
                            LEFT OUTER JOIN [TestResults] as tre ON rtcri.TestResultID = tre.ID
                       WHERE
                            IsActive=$(true)
                        AND
                            IsPackage=$(true)
                        AND
	                        ({0}) ) 
                    as 'Percent'
                    FROM 
                        [TestContainers] as p   
                        INNER JOIN [TestPlans] as tp ON tp.TestContainerID = p.ID
		                INNER JOIN [TestRuns] as tr ON tr.TestPlanID = tp.ID
		                INNER JOIN [RunnableTestCases] as rtc ON rtc.TestRunID = tr.ID
		                LEFT OUTER JOIN [TestCases] as tc ON tc.ID = rtc.TestCaseID
		                INNER JOIN [RunnableTestCaseVariants] as rtcv ON rtcv.RunnableTestCaseID = rtc.ID 
		                LEFT OUTER JOIN [TestEnvironments] as te ON te.ID = tr.TestEnvironmentID
		                LEFT OUTER JOIN [RunnableTestCaseResultItems] as rtcri ON rtcri.RunnableTestCaseVariantID = rtcv.ID
		                LEFT OUTER JOIN [TestResults] as tre ON rtcri.TestResultID = tre.ID
                    WHERE
                        IsActive=$(true)
                    AND
                        IsPackage=$(true)
                    AND
	                    ( {0} ) 
                    GROUP BY tre.Name";
            
            // The inner Format fills the scope template, and its text replaces {0} in both the
            // subquery and the outer WHERE. When phIds is blank the template uses only {0}, so a
            // null or empty second argument has no effect.
            return string.Format(rawQuery, string.Format(inputParamQuery, id, escapeSqlLiteral(phIds)));
        }

        /// <summary>
        /// This method creates the test cases query using the filter object
        /// </summary>
        /// <param name="id"></param>
        /// <param name="phIds"></param>
        /// <param name="type"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        internal static string GetTestCasesQuery(int id, string phIds, string type, DashboardFilter filter)
        {
            // The default 1=1 applies no scope. A blank phIds or an unrecognised type therefore
            // returns variants from every active container, and id goes unused.
            string inputParamQuery = "1=1";
            // type must not be null, since calling ToLowerInvariant on it would throw. Matching is
            // case-insensitive, so TestPlan and testplan take the same branch.
            switch(type.ToLowerInvariant())
            {
                // Each recognised type scopes on its own alias (container p, plan tp, environment
                // te, run tr), by exact ID or by ParentHierarchyIDs prefix.
                case "testcontainer":
                    if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                        {inputParamQuery = "p.ID = {0} OR p.ParentHierarchyIDs LIKE '{1}%' ";}
                    break;
                case "testplan":
                    if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                        {inputParamQuery = "tp.ID = {0} OR tp.ParentHierarchyIDs LIKE '{1}%' ";}
                    break;
                case "testenvironment":
                    if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                        {inputParamQuery = "te.ID = {0} OR te.ParentHierarchyIDs LIKE '{1}%' ";}
                    break;
                case "testrun":
                    if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                        {inputParamQuery = "tr.ID = {0} OR tr.ParentHierarchyIDs LIKE '{1}%' ";}
                    break;                
            }

            var attributeCriteria = new StringBuilder();

            // Without a filter, every row of the scoped join is returned, including variants that
            // have no result item.
            if (filter == null)
            {
                attributeCriteria.Append("1=1");
            }
            else
            {
                // Keeps only result items that have, for each parameter below, an attribute row
                // matching its conditions; each parameter opens its own subquery, and the last
                // one's parenthesis is closed after the parameter block.
                attributeCriteria.AppendLine(" rtcri.ID IN (SELECT ObjectID FROM Attributes WHERE ObjectType='RunnableTestCaseResultItems' ");

                // With an empty collection no AND block is written. The criteria then keep any
                // result item that has at least one attribute row of this object type, and they
                // drop variants without a result item, because a NULL rtcri.ID never satisfies IN.
                if (filter.ParameterCollection.Count > 0)
                {
                    attributeCriteria.AppendLine(" AND ( ");

                    // count is incremented before use, so it holds the 1-based position of the
                    // current parameter and lets the last one skip opening another subquery.
                    var count = 0;
                    // Parameters are appended in the collection's enumeration order, each as one
                    // parenthesised group.
                    filter.ParameterCollection.ForEach(paramWithValues =>
                    {
                        count++;
                        var param = paramWithValues.Key;
                        var values = paramWithValues.Value;

                        var query = "( ";

                        // If no values were selected for the parameter then 
                        // items carrying this attribute are excluded
                        if (paramWithValues.Value.Count == 0)
                        {
                            // An empty selection matches only items that have no attribute row
                            // with this name.
                            query += string.Format(" NOT EXISTS (SELECT 1 FROM Attributes AS ea WHERE ea.ObjectID = Attributes.ObjectID AND ea.ObjectType='RunnableTestCaseResultItems' AND ea.Name='{0}') ", escapeSqlLiteral(param));
                        }
                        else
                        {
                            // TestResults table already has a ID and a name column, no point in esnuring this param
                            if (param.Equals("TestResult"))
                            {
                                // The TestResult parameter always passes the attribute step; its
                                // selected IDs are checked afterwards as a tre.ID list.
                                query += "1=1";
                            }
                            else
                            {
                                // Values are joined with OR, so any one matching Name and Value
                                // pair admits the attribute row. For Browser with Chrome and
                                // Firefox this gives (Name='Browser' AND Value='Chrome') OR
                                // (Name='Browser' AND Value='Firefox').
                                for (var i = 0; i < values.Count; i++)
                                {
                                    var value = values[i];

                                    // The all-items-selected marker makes the group always true
                                    // and ends the loop. Values already written stay in front of
                                    // it, so [A, all-items-selected] yields (Name='P' AND
                                    // Value='A') OR 1=1, joined by the OR written after A.
                                    if (value == "all-items-selected")
                                    {
                                        query += " 1=1 ";
                                        break;
                                    }

                                    query += string.Format(" (Name='{0}' AND Value='{1}') ", escapeSqlLiteral(param), escapeSqlLiteral(value));

                                    // No OR follows the last value, which keeps the group well
                                    // formed.
                                    if (i < values.Count - 1)
                                    {
                                        query += " OR ";
                                    }
                                }
                            }
                        }

                        query += " ) ";

                        // Each following group starts its own attribute subquery, so different
                        // parameter names may be matched by different attribute rows.
                        if (count < filter.ParameterCollection.Count)
                            {query += " ) ) AND rtcri.ID IN (SELECT ObjectID FROM Attributes WHERE ObjectType='RunnableTestCaseResultItems' AND ( ";}

                        // For two parameters, the text after the first group reads ... ) ) AND
                        // rtcri.ID IN (SELECT ... AND ( . This closes the first AND block and its
                        // subquery and reopens both, and the two closing parentheses written after
                        // the loop close them again.
                        attributeCriteria.AppendLine(query);
                    });

                    // Closes the AND ( block of the last subquery.
                    attributeCriteria.AppendLine(" ) ");
                }

                // Closes the IN ( subquery whether or not a parameter block was written, so the
                // parentheses balance in both cases.
                attributeCriteria.AppendLine(" ) ");

                // The TestResult selection filters on the result's own ID rather than on
                // attributes, and it is appended after the attribute subquery has closed.
                if (filter.ParameterCollection.ContainsKey("TestResult"))
                {
                    var addResultParam = true;

                    var query = " AND  tre.ID IN (";

                    var resultListAll = filter.ParameterCollection["TestResult"];

                    // An empty selection adds no ID condition. Its attribute group has already
                    // taken the NOT EXISTS branch for the name TestResult, because the empty-list
                    // check runs before the TestResult check.
                    if (resultListAll.Count == 0)
                    {
                        addResultParam = false;
                    }
                    else
                    {
                        for (var i = 0; i < resultListAll.Count; i++)
                        {
                            var result = resultListAll[i];

                            // all-items-selected anywhere in the list drops the whole ID
                            // condition, even after some IDs were written into the text.
                            if (result == "all-items-selected")
                            {
                                addResultParam = false;
                                break;
                            }

                            // Each entry becomes an integer or NULL: [3, x, 7] gives AND tre.ID IN
                            // (3,NULL,7 ), and the NULL entry matches no row.
                            query += toSqlNumber(result);
                            if (i < resultListAll.Count - 1)
                            {
                                query += ",";
                            }
                        }

                        query += " ) ";
                    }

                    // Appended only when at least one ID was listed and no all-items marker was
                    // met.
                    if (addResultParam)
                        {attributeCriteria.AppendLine(query);}
                }
            }

            // Selects all variant columns over the same joins as the chart queries, with {0} as
            // the scope and {1} as the attribute criteria. There is no IsPackage condition and no
            // grouping, so a variant appears once for each joined row that passes, for example
            // once per matching result item.
            var mainQueryForTestCases = string.Format(@"
            SELECT   
	            rtcv.*    
            FROM 
                [TestContainers] as p   
                INNER JOIN [TestPlans] as tp ON tp.TestContainerID = p.ID
		        INNER JOIN [TestRuns] as tr ON tr.TestPlanID = tp.ID
		        INNER JOIN [RunnableTestCases] as rtc ON rtc.TestRunID = tr.ID
		        LEFT OUTER JOIN [TestCases] as tc ON tc.ID = rtc.TestCaseID
		        INNER JOIN [RunnableTestCaseVariants] as rtcv ON rtcv.RunnableTestCaseID = rtc.ID 
		        LEFT OUTER JOIN [TestEnvironments] as te ON te.ID = tr.TestEnvironmentID
		        LEFT OUTER JOIN [RunnableTestCaseResultItems] as rtcri ON rtcri.RunnableTestCaseVariantID = rtcv.ID
		        LEFT OUTER JOIN [TestResults] as tre ON rtcri.TestResultID = tre.ID
            WHERE
                IsActive=$(true)
            AND
	            ( {0} )
            AND
                ( {1} )", string.Format(inputParamQuery, id, escapeSqlLiteral(phIds)), attributeCriteria);
            
            return mainQueryForTestCases;
        }

        /// <summary>
        /// This method creates the chart query using the filter object
        /// </summary>
        /// <param name="id"></param>
        /// <param name="phIds"></param>
        /// <param name="type"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        internal static string GetChartQuery(int id, string phIds, string type, DashboardFilter filter)
        {
            // If there is no filter applied then simply return the existing query
            if (filter == null)
            {
                // Without a filter, the three-argument overload builds the same grouped query with
                // no attribute clause.
                return GetChartQuery(id, phIds, type);
            }
            
            // The scope is chosen as in the test cases query: type must not be null, and a blank
            // phIds or an unknown type leaves 1=1.
            string inputParamQuery = "1=1";
            if (type.ToLowerInvariant() == "testcontainer")
                {
                    if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                        {inputParamQuery = "p.ID = {0} OR p.ParentHierarchyIDs LIKE '{1}%' ";}
                }
                else if (type.ToLowerInvariant() == "testplan")
                {
                    if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                        {inputParamQuery = "tp.ID = {0} OR tp.ParentHierarchyIDs LIKE '{1}%' ";}
                }
                else if (type.ToLowerInvariant() == "testenvironment")
                {
                    if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                        {inputParamQuery = "te.ID = {0} OR te.ParentHierarchyIDs LIKE '{1}%' ";}
                }
                else if (type.ToLowerInvariant() == "testrun")
                {
                    if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                        {inputParamQuery = "tr.ID = {0} OR tr.ParentHierarchyIDs LIKE '{1}%' ";}
                }

            var attributeCriteria = new StringBuilder();

            {
                // The criteria text built here matches GetTestCasesQuery's text, so the chart
                // counts and the listed variants cover the same result items.
                attributeCriteria.AppendLine(" rtcri.ID IN (SELECT ObjectID FROM Attributes WHERE ObjectType='RunnableTestCaseResultItems' ");

                // An empty collection leaves only the Attributes subquery with its object-type
                // condition, which keeps result items that have any attribute row.
                if (filter.ParameterCollection.Count > 0)
                {
                    attributeCriteria.AppendLine(" AND ( ");

                    var count = 0;
                    filter.ParameterCollection.ForEach(paramWithValues =>
                    {
                        count++;
                        var param = paramWithValues.Key;
                        var values = paramWithValues.Value;

                        var query = "( ";

                        // If no values were selected for the parameter then 
                        // items carrying this attribute are excluded
                        if (paramWithValues.Value.Count == 0)
                        {
                            // Correlates on the outer Attributes row, so the item must still have
                            // some attribute row, just none named after this parameter.
                            query += string.Format(" NOT EXISTS (SELECT 1 FROM Attributes AS ea WHERE ea.ObjectID = Attributes.ObjectID AND ea.ObjectType='RunnableTestCaseResultItems' AND ea.Name='{0}') ", escapeSqlLiteral(param));
                        }
                        else
                        {
                            // TestResults table already has a ID and a name column, no point in esnuring this param
                            if (param.Equals("TestResult"))
                            {
                                // TestResult is handled by the tre.ID list below, not by attribute
                                // rows.
                                query += "1=1";
                            }
                            else
                            {
                                for (var i = 0; i < values.Count; i++)
                                {
                                    var value = values[i];

                                    // The marker makes this parameter's group always true; any
                                    // values written before it are joined to it by OR.
                                    if (value == "all-items-selected")
                                    {
                                        query += " 1=1 ";
                                        break;
                                    }

                                    query += string.Format(" (Name='{0}' AND Value='{1}') ", escapeSqlLiteral(param), escapeSqlLiteral(value));

                                    if (i < values.Count - 1)
                                    {
                                        query += " OR ";
                                    }
                                }
                            }
                        }

                        query += " ) ";

                        // Reopens a fresh subquery for the next parameter, so each parameter
                        // becomes its own IN condition, ANDed with the others.
                        if (count < filter.ParameterCollection.Count)
                        {
                            query += " ) ) AND rtcri.ID IN (SELECT ObjectID FROM Attributes WHERE ObjectType='RunnableTestCaseResultItems' AND ( ";
                        }

                        attributeCriteria.AppendLine(query);
                    });

                    attributeCriteria.AppendLine(" ) ");
                }

                attributeCriteria.AppendLine(" ) ");

                // Adds the selected result IDs after the attribute subquery, skipped when the list
                // is empty or holds the all-items marker.
                if (filter.ParameterCollection.ContainsKey("TestResult"))
                {
                    var addResultParam = true;

                    var query = " AND  tre.ID IN (";

                    var resultListAll = filter.ParameterCollection["TestResult"];

                    if (resultListAll.Count == 0)
                    {
                        addResultParam = false;
                    }
                    else
                    {
                        for (var i = 0; i < resultListAll.Count; i++)
                        {
                            var result = resultListAll[i];

                            if (result == "all-items-selected")
                            {
                                addResultParam = false;
                                break;
                            }

                            // An entry that is not an integer becomes NULL and matches nothing.
                            query += toSqlNumber(result);
                            if (i < resultListAll.Count - 1)
                            {
                                query += ",";
                            }
                        }

                        query += " ) ";
                    }

                    if (addResultParam)
                        {attributeCriteria.AppendLine(query);}
                }
            }

            // Both the Percent subquery and the outer query apply the scope {0} and the criteria
            // {1}, so the percentage is relative to the filtered rows. For example, 3 Failed out
            // of 12 filtered items gives 25.0, whatever the unfiltered total is.
            string rawQuery = @"
                SELECT   
	                tre.Name as 'Result',      
	                COUNT(*) as 'Count',   
	                COUNT(*) * 100.0 / 
                        (SELECT COUNT(*) FROM 
                            [TestContainers] as p
	                        INNER JOIN [TestPlans] as tp ON tp.TestContainerID = p.ID
                            INNER JOIN [TestRuns] as tr ON tr.TestPlanID = tp.ID
                            INNER JOIN [RunnableTestCases] as rtc ON rtc.TestRunID = tr.ID
                            LEFT OUTER JOIN [TestCases] as tc ON tc.ID = rtc.TestCaseID
                            INNER JOIN [RunnableTestCaseVariants] as rtcv ON rtcv.RunnableTestCaseID = rtc.ID 
                            LEFT OUTER JOIN [TestEnvironments] as te ON te.ID = tr.TestEnvironmentID
                            LEFT OUTER JOIN [RunnableTestCaseResultItems] as rtcri ON rtcri.RunnableTestCaseVariantID = rtcv.ID
                            LEFT OUTER JOIN [TestResults] as tre ON rtcri.TestResultID = tre.ID
                        WHERE
                            IsActive=$(true)
                        AND
	                        ( {0} )
                        AND
                            ( {1} ) ) as 'Percent'
                    FROM 
                        [TestContainers] as p   
                        INNER JOIN [TestPlans] as tp ON tp.TestContainerID = p.ID
		                INNER JOIN [TestRuns] as tr ON tr.TestPlanID = tp.ID
		                INNER JOIN [RunnableTestCases] as rtc ON rtc.TestRunID = tr.ID
		                LEFT OUTER JOIN [TestCases] as tc ON tc.ID = rtc.TestCaseID
		                INNER JOIN [RunnableTestCaseVariants] as rtcv ON rtcv.RunnableTestCaseID = rtc.ID 
		                LEFT OUTER JOIN [TestEnvironments] as te ON te.ID = tr.TestEnvironmentID
		                LEFT OUTER JOIN [RunnableTestCaseResultItems] as rtcri ON rtcri.RunnableTestCaseVariantID = rtcv.ID
		                LEFT OUTER JOIN [TestResults] as tre ON rtcri.TestResultID = tre.ID
                    WHERE
                        IsActive=$(true)
                    AND
	                    ( {0} )
                    AND
                        ( {1} ) 
                    GROUP BY tre.Name";
            
            // The attribute StringBuilder fills both {1} placeholders. As a format argument, any
            // braces inside it are written as they stand and are not read as placeholders.
            return string.Format(rawQuery, string.Format(inputParamQuery, id, escapeSqlLiteral(phIds)), attributeCriteria);
        }

        /// <summary>
        /// Unfiltered chart query: it uses the same scope rules and result grouping as the filtered
        /// overload, without attribute criteria and without the IsPackage condition of
        /// GetQueryForPackage.
        /// </summary>
        internal static string GetChartQuery(int id, string phIds, string type)
        {
            string inputParamQuery = "1=1";
                if (type.ToLowerInvariant() == "testcontainer")
                {
                    if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                        {inputParamQuery = "p.ID = {0} OR p.ParentHierarchyIDs LIKE '{1}%' ";}
                }
                else if (type.ToLowerInvariant() == "testplan")
                {
                    if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                        {inputParamQuery = "tp.ID = {0} OR tp.ParentHierarchyIDs LIKE '{1}%' ";}
                }
                else if (type.ToLowerInvariant() == "testenvironment")
                {
                    if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                        {inputParamQuery = "te.ID = {0} OR te.ParentHierarchyIDs LIKE '{1}%' ";}
                }
                else if (type.ToLowerInvariant() == "testrun")
                {
                    if (!string.IsNullOrEmpty(phIds) && !string.IsNullOrWhiteSpace(phIds))
                        {inputParamQuery = "tr.ID = {0} OR tr.ParentHierarchyIDs LIKE '{1}%' ";}
                }
            
            // Percent divides each result's count by the total rows in scope, and rows without a
            // result item form a group with a NULL Result.
            string rawQuery = @"
                SELECT   
	                tre.Name as 'Result',      
	                COUNT(*) as 'Count',   
	                COUNT(*) * 100.0 / 
                        (SELECT COUNT(*) FROM 
                            [TestContainers] as p
	                        INNER JOIN [TestPlans] as tp ON tp.TestContainerID = p.ID
                            INNER JOIN [TestRuns] as tr ON tr.TestPlanID = tp.ID
                            INNER JOIN [RunnableTestCases] as rtc ON rtc.TestRunID = tr.ID
                            LEFT OUTER JOIN [TestCases] as tc ON tc.ID = rtc.TestCaseID
                            INNER JOIN [RunnableTestCaseVariants] as rtcv ON rtcv.RunnableTestCaseID = rtc.ID 
                            LEFT OUTER JOIN [TestEnvironments] as te ON te.ID = tr.TestEnvironmentID
                            LEFT OUTER JOIN [RunnableTestCaseResultItems] as rtcri ON rtcri.RunnableTestCaseVariantID = rtcv.ID
                            LEFT OUTER JOIN [TestResults] as tre ON rtcri.TestResultID = tre.ID
                       WHERE
                            IsActive=$(true)
                        AND
	                        ( {0} ) 
                    ) as 'Percent'
                    FROM 
                        [TestContainers] as p   
                        INNER JOIN [TestPlans] as tp ON tp.TestContainerID = p.ID
		                INNER JOIN [TestRuns] as tr ON tr.TestPlanID = tp.ID
		                INNER JOIN [RunnableTestCases] as rtc ON rtc.TestRunID = tr.ID
		                LEFT OUTER JOIN [TestCases] as tc ON tc.ID = rtc.TestCaseID
		                INNER JOIN [RunnableTestCaseVariants] as rtcv ON rtcv.RunnableTestCaseID = rtc.ID 
		                LEFT OUTER JOIN [TestEnvironments] as te ON te.ID = tr.TestEnvironmentID
		                LEFT OUTER JOIN [RunnableTestCaseResultItems] as rtcri ON rtcri.RunnableTestCaseVariantID = rtcv.ID
		                LEFT OUTER JOIN [TestResults] as tre ON rtcri.TestResultID = tre.ID
                    WHERE
                        IsActive=$(true)
                    AND
	                    ( {0} ) 
                    GROUP BY tre.Name";
            
            return string.Format(rawQuery, string.Format(inputParamQuery, id, escapeSqlLiteral(phIds)));
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted literal, for example it's
        /// becomes it''s. A null value returns null, which string.Format writes as empty text.
        /// </summary>
        private static string escapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Parses with the integer style and invariant culture, so surrounding whitespace and a
        /// leading sign are accepted: " 42 " becomes 42. Null, non-numeric text and values outside
        /// the int range all become the literal NULL.
        /// </summary>
        private static string toSqlNumber(string value)
        {
            int number;
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)
                ? number.ToString(CultureInfo.InvariantCulture)
                : "NULL";
        }

	}
}
