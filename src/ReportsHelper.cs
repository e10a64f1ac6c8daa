/*
 * Provides static helpers for workflow reports. Two methods fetch process overview and process
 * instance XML from the DBServices web service, using the configured URL and the caller's default
 * credentials. The rest format durations as zero-padded "DD:HH:MM:SS" strings and turn a null
 * string into an empty one.
 */
using System;
using System.Web;
using SharePointWorkflowServices;
using SourceCode.ProcessFlow2005.WebService;

namespace SharePointWorkflowServices
{
	public class ReportsHelper
	{
		public ReportsHelper()
		{
		}

		public static string GetProcessOverviewXml(string folderID, string subFolder)
		{
			// The using block disposes the service proxy even when the call throws, and the XML
			// string is returned unchanged.
			using (DBServices services = new DBServices())
			{
				services.Url = Common.GetDBServicesURL;
				services.Credentials = System.Net.CredentialCache.DefaultCredentials;

				return services.GetProcessOverviewXml(folderID, subFolder);
			}
		}

		public static string GetProcessesInstancesXml(string folderID, string subFolder)
		{
			using (DBServices services = new DBServices())
			{
				services.Url = Common.GetDBServicesURL;
				services.Credentials = System.Net.CredentialCache.DefaultCredentials;
				return services.GetProcessInstancesXml(folderID, subFolder);
			}
		}

		/// <summary>
		/// Splits a count of seconds into days, hours, minutes and seconds. For example, 90061
		/// gives 1 day, 3661 remaining seconds, 1 hour, then 61 seconds, 1 minute and 1 second, so
		/// the result is "01:01:01:01". Zero or a negative value returns "00:00:00:00".
		/// </summary>
		public static string FormDate(int TimeVal)
		{
			//Figure out the number of Days, Hours, Minutes and Seconds
			int iTmpSeconds, iTmpDays, iTmpHours, iTmpMinutes, iTmpSeconds2;
			string strFinalDays, strFinalHours, strFinalMinutes, strFinalSeconds;

			if (TimeVal > 0)
			{
				iTmpDays = TimeVal / 60 / 60 / 24;
				iTmpSeconds = TimeVal - (iTmpDays * 24 * 60 * 60);
				iTmpHours = iTmpSeconds / 60 / 60;
				// Recomputes the remainder from the original total minus whole days and hours,
				// which leaves just the minutes and seconds.
				iTmpSeconds = TimeVal - ((iTmpDays * 24) + iTmpHours) * 60 * 60;
				iTmpMinutes = iTmpSeconds / 60;
				iTmpSeconds2 = iTmpSeconds - (iTmpMinutes * 60);

				// Single digits get a leading zero. Values of 100 days or more print all of their
				// digits.
				if (iTmpDays.ToString().Trim().Length == 1)
				{
					strFinalDays = "0" + iTmpDays.ToString().Trim();
				}
				else
				{
					strFinalDays = iTmpDays.ToString().Trim();
				}

				if (iTmpHours.ToString().Trim().Length == 1)
				{
					strFinalHours = "0" + iTmpHours.ToString().Trim();
				}
				else
				{
					strFinalHours = iTmpHours.ToString().Trim();
				}

				if (iTmpMinutes.ToString().Trim().Length == 1)
				{
					strFinalMinutes = "0" + iTmpMinutes.ToString().Trim();
				}
				else
				{
					strFinalMinutes = iTmpMinutes.ToString().Trim();
				}

				if (iTmpSeconds2.ToString().Trim().Length == 1)
				{
					strFinalSeconds = "0" + iTmpSeconds2.ToString().Trim();
				}
				else
				{
					strFinalSeconds = iTmpSeconds2.ToString().Trim();
				}

				return strFinalDays + ":" + strFinalHours + ":" + strFinalMinutes + ":" + strFinalSeconds;
			}
			else
			{
				return "00:00:00:00";
			}
		}

		/// <summary>
		/// Measures the span from startDate to finishDate, or to the current time when finishDate
		/// is null, empty or "N/A". An empty or "N/A" start gives "00:00:00:00". startDate must not
		/// be null because its Length is read first. Both dates go through DateTime.Parse, so an
		/// unparsable string throws FormatException.
		/// </summary>
		public static string CalculateDuration(string startDate, string finishDate)
		{
			int iDays = 0;
			int iHours	= 0;
			int iMinutes = 0;
			int iSeconds = 0;

			if (startDate.Length > 0 && startDate != "N/A")
			{
				DateTime dtStart = DateTime.Parse(startDate);
				DateTime dtFinish = DateTime.Now;

				if (finishDate != null && finishDate != "N/A" && finishDate.Length > 0 )
				{
					dtFinish =   DateTime.Parse(finishDate);
				}

				// TimeSpan components carry the sign of the span. If finish precedes start, a
				// component such as -5 already has two characters and gets no padding.
				TimeSpan tsDateTime = dtFinish.Subtract(dtStart);

				iDays = tsDateTime.Days;
				iHours = tsDateTime.Hours;
				iMinutes = tsDateTime.Minutes;
				iSeconds = tsDateTime.Seconds;
			}

			//Format the duration with extra 0 (zero) in front, if less than 10
			string strDays = "";
			string strHours = "";
			string strMinutes = "";
			string strSeconds = "";

			if (iDays.ToString().Trim().Length == 1)
			{
				strDays = "0" + iDays.ToString().Trim();
			}
			else
			{
				strDays = iDays.ToString().Trim();
			}

			if (iHours.ToString().Trim().Length == 1)
			{
				strHours = "0" + iHours.ToString().Trim();
			}
			else
			{
				strHours = iHours.ToString().Trim();
			}

			if (iMinutes.ToString().Trim().Length == 1)
			{
				strMinutes = "0" + iMinutes.ToString().Trim();
			}
			else
			{
				strMinutes = iMinutes.ToString().Trim();
			}

			if (iSeconds.ToString().Trim().Length == 1)
			{
				strSeconds = "0" + iSeconds.ToString().Trim();
			}
			else
			{
				strSeconds = iSeconds.ToString().Trim();
			}
			return strDays + ":" + strHours + ":" + strMinutes + ":" + strSeconds;
		}

		/// <summary>
		/// Lets callers put possibly null values straight into output as empty strings.
		/// </summary>
		public static string CheckForNullValue(string val)
		{
			if(val == null)
			{
				return "";
			}

			return val;
		}
	}
}
