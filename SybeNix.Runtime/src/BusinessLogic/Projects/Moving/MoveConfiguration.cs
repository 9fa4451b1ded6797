/*
 * Declares a callback type for progress messages and a disposable configuration that is set up
 * from a connection string builder and exposes a data querier.
 */
using System;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;

public delegate void MoveProgressAction(string msg);
public interface IMoveConfiguration : IDisposable
{
    IAdoNetQuerier DataQuerier { get; }
    string AlternativeConnectionStringForConfigFile { get; set; }
    void Initialize(DbConnectionStringBuilder connectionStringBuilder);
}
