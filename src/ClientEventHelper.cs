/*
 * Reads, locks and writes back the serialized process flow that a workflow process instance keeps
 * in its "ProcessFlow" data field. GetProcessFlow rebuilds the object from that field.
 * LockProcessFlowObject gets a lock id from the DB web service, retrying briefly. SetProcessFlow
 * stores the serialized XML and can release the lock with the id that LockProcessFlowObject
 * returned.
 */
using System;
using SourceCode.ProcessFlow2005;
using SourceCode.SharePoint.HelperClasses;
using SourceCode.ProcessFlow2005.Runtime;
using Microsoft.Win32;
using System.Web;
using System.Resources;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using DCL = SourceCode.SharePointWorkflowServices2005.ConfigObject.Config;

namespace SharePointWorkflowServices
{
	/// <summary>
	/// Summary description for ClientEventHelper.
	/// </summary>
	public class ClientEventHelper
	{
		public ClientEventHelper()
		{}

		/// <summary>
		/// Uses the caller's already open connection; the field value goes through ToString, so a
		/// null field value throws before CreateObject runs.
		/// </summary>
		public static SourceCode.ProcessFlow2005.Runtime.ProcessFlow GetProcessFlow(SourceCode.K2ROM.Connection K2Cnn, int MainProcessId)
		{
			SourceCode.ProcessFlow2005.Runtime.ProcessFlow PF = null;

			SourceCode.K2ROM.ProcessInstance PI = K2Cnn.OpenProcessInstance(MainProcessId);
			PF = SourceCode.ProcessFlow2005.Runtime.ProcessFlow.CreateObject(PI.DataFields["ProcessFlow"].Value.ToString());

			return PF;
		}


		public static string LockProcessFlowObject(int MainProcessId)
		{
			SourceCode.ProcessFlow2005.WebService.DBServices MySP_DB_Service = new SourceCode.ProcessFlow2005.WebService.DBServices();
			MySP_DB_Service.Url = Common.GetDBServicesURL;
			MySP_DB_Service.Credentials = System.Net.CredentialCache.DefaultCredentials;

			string _id = "";
			int _retry = 0;

			// Loops until the service returns a non-empty id: at most 11 calls, with a 200 ms
			// sleep after each of the first 10 empty answers, so about 2 seconds of waiting before
			// the timeout exception.
			for (;;)
			{
				_id = MySP_DB_Service.LockProcessFlowObject(MainProcessId);

				if (_id == "")
				{
					_retry ++;
					if (_retry > 10)
					{
						throw new System.Exception(System.Threading.Thread.CurrentThread.Name + "Object locked time out");
					}
					else
					{
						System.Threading.Thread.Sleep(200);
					}
				}
				else
				{
					break;
				}
			}
			
			return _id;
		}
		

		public static void SetProcessFlow(SourceCode.K2ROM.Connection K2Cnn, int MainProcessId, SourceCode.ProcessFlow2005.Runtime.ProcessFlow PF, string lockId, bool unlock)
		{
			SourceCode.K2ROM.ProcessInstance PI = K2Cnn.OpenProcessInstance(MainProcessId);

			// The instance is saved with Update before any unlock; when unlock is false, lockId is
			// not used here at all.
			PI.DataFields["ProcessFlow"].Value = PF.GetSerializedXML();
			PI.Update();

			if (unlock)
			{
				SourceCode.ProcessFlow2005.WebService.DBServices MySP_DB_Service = new SourceCode.ProcessFlow2005.WebService.DBServices();
				MySP_DB_Service.Url = Common.GetDBServicesURL;
				MySP_DB_Service.Credentials = System.Net.CredentialCache.DefaultCredentials;
				MySP_DB_Service.UnlockProcessFlowObject(lockId);
			}
		}

	}
}
