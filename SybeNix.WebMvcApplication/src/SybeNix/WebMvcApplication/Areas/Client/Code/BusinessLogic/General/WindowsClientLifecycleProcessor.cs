/*
 * Answers a client's start and exit notifications, each with a success result echoing the caller's
 * session ID. On start it also sends app settings whose keys begin with "forClient:", with that
 * prefix removed. No state is kept between calls.
 */
using System.Collections.Generic;
using System.Linq;

using SybeNix.RuntimeBase.Code.Config;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Client;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.General
   {
   public sealed class WindowsClientLifecycleProcessor
      {
      public ClientStartedResultModel ClientStarted(ClientStartedInfoModel information)
         {
         var v_Result = new ClientStartedResultModel();
         v_Result.IsSuccess = true;
         // A null information object yields a null SessionID instead of throwing.
         v_Result.SessionID = information?.SessionID;

         v_Result.AdditionalConfigurationSettings = getClientConfigurationSettings();

         return v_Result;
         }

      public ClientExitedResultModel ClientExited(ClientExitedInfoModel information)
         {
         var v_Result = new ClientExitedResultModel();

         v_Result.IsSuccess = true;
         v_Result.SessionID = information?.SessionID;
         return v_Result;
         }


      static Dictionary<string, string> getClientConfigurationSettings()
         {
         // For example, "forClient:Theme" is sent as "Theme"; settings without the prefix are not
         // sent.
         var v_Result = FlexibleConfigurationManager.AppSettings.All
            .Where(p => p.Key.StartsWith("forClient:"))
            .Select(p => new KeyValuePair<string, string>(p.Key.Substring("forClient:".Length), p.Value))
            .ToDictionary(p => p.Key, p => p.Value);
         return v_Result;
         }
      }
   }
