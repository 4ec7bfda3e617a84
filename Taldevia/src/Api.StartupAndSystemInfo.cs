/*
 * Validates arguments, then hands a tracking session (start, pause, resume) and string-dictionary
 * posts under fixed queue names to the AutoTracker singleton; system and print-queue data come
 * from OsSpecificGlobal. Each method runs inside a Log.TraceMethod scope, and exceptions raised in
 * its try block go to ReportException instead of the caller. StartupAsync starts the session first
 * and then, if asked, calls TrackSystemInformationAsync and TrackPrintQueueInfoAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Taldevia.PCL;
using Taldevia.PCL.Eventing;
using Taldevia.PCL.Tracking;
using Taldevia.PCL.Core.RestApi;
using Taldevia.PCL.Extra.Collection;
using SessionTracker = Taldevia.PCL.Eventing.SessionTracker;

namespace Taldevia
{
	public partial class Api
	{
		public async Task StartupAsync(   string appName
										, WhyType whyType
										, HowType howType
										, bool trackSystemInfo
										, bool trackPrintQueueInfo)
		{
			using (Log.TraceMethod($"appName: {SafeEnquote(appName)}, whyType: {whyType}, howType: {howType}, trackSystemInfo: {trackSystemInfo}, trackPrintQueueInfo: {trackPrintQueueInfo}"))
			{
				try
				{
					// Using &= lets every check run and report its own error before the single
					// early return, so one call can log both a bad appName and a bad enum value.
					bool valid = true;
					{
						valid &= ValidateRequiredArg(appName, nameof(appName), RegexAppName);

						// IsDefined rejects integers cast to the enum that match no declared
						// member, such as (WhyType)999.
						if (!Enum.IsDefined(typeof(WhyType), whyType))
						{
							valid &= ReportValidationErr($"invalid whyType arg: {whyType}");
						}


						if (!Enum.IsDefined(typeof(HowType), howType))
						{
							valid &= ReportValidationErr($"invalid howType arg: {howType}");
						}

						if (!valid)
						{
							return;
						}
					}

					// start the tracking session
					SessionTracker.OnRamp onRamp = new SessionTracker.OnRamp(ToInternal(howType), ToInternal(whyType));
					// Awaited before the optional posts below, so they begin only after startup
					// completes.
					await AutoTracker.Instance.StartupAsync(appName, onRamp);

					if (trackSystemInfo)
					{
						await TrackSystemInformationAsync();
					}

					if (trackPrintQueueInfo)
					{
						await TrackPrintQueueInfoAsync();
					}
				}
				catch (Exception ex)
				{
					// If AutoTracker startup throws, neither optional post runs.
					ReportException(ex);
				}
			}
			
		}


		/// <summary>
		/// Forwards to AutoTracker and reports any failure rather than throwing it.
		/// </summary>
		public async Task PauseAsync()
		{
			using (Log.TraceMethod())
			{
				try
				{
					// pause the tracking session
					await AutoTracker.Instance.PauseAsync();
				}
				catch (Exception ex)
				{
					ReportException(ex);
				}
			}
		}

		public async Task ResumeAsync()
		{
			using (Log.TraceMethod())
			{
				try
				{
					// resume the tracking session
					await AutoTracker.Instance.ResumeAsync();
				}
				catch (Exception ex)
				{
					ReportException(ex);
				}
			}

		}




		public async Task TrackDiscoveredPrintersAsync(IList<DiscoveredDeviceInfo> discoveredDeviceList)
		{
			using (Log.TraceMethod($"discoveredDeviceList: {SafeSize(discoveredDeviceList)}"))
			{
				try
				{
					bool valid = true;
					{
						// A null list is reported and nothing is sent. An empty list passes and
						// posts nothing.
						if (discoveredDeviceList==null)
						{
							valid &= ReportValidationErr("discoveredDeviceList is null");
						}

						if (!valid)
						{
							return;
						}
					}


					// for each, see if valid, and if so, send as info
					foreach (DiscoveredDeviceInfo deviceInfo in discoveredDeviceList)
					{
						// Only the Properties dictionary is posted; the BIID is read just for the
						// check below. An exception on one device stops the rest, because the try
						// encloses the whole loop.
						IDictionary<string, string> dict = deviceInfo.Properties;

						if (dict.Count < 1)
						{
							Log.Warn("skipping discovered device with no information (empty dictionary)");
							continue;
						}

						string biid = deviceInfo.Biid;

						// A device whose BIID is missing or fails RegexBiid is skipped, and the rest
						// of the list is still processed.
						if(biid == null || !RegexBiid.IsMatch(biid))
						{
							Log.Warn("skipping discovered device with invalid BIID: {0}", SafeEnquote(biid));
							continue;
						}


						await AutoTracker.Instance.PostDataAsync(dict, "sys_printer_discoverylist");
					}
				}
				catch (Exception ex)
				{
					ReportException(ex);
				}
			}
			
		}

		/// <summary>
		/// A null queueNameOverride falls back to "dev_usage_ledm". The data is posted as given,
		/// without key checks.
		/// </summary>
		public async Task TrackLedmDetailsAsync(IDictionary<string, string> deviceUsageData, string queueNameOverride)
		{ 
			using (Log.TraceMethod($"deviceUsageData: {SafeSize(deviceUsageData)}"))
			{
				try
				{
					bool valid = true;
					{
						if (deviceUsageData==null)
						{
							valid &= ReportValidationErr("deviceUsageData is null");
						}

						if (!valid)
						{
							return;
						}
					}

					// send the info
					await AutoTracker.Instance.PostDataAsync(deviceUsageData, queueNameOverride ?? "dev_usage_ledm");
				}
				catch (Exception ex)
				{
					ReportException(ex);
				}
			}
		}

		/// <summary>
		/// One sys_printer_queueinfo post per returned dictionary. Errors are reported here, so
		/// StartupAsync's catch never sees them.
		/// </summary>
		public async Task TrackPrintQueueInfoAsync()
		{
			using (Log.TraceMethod())
			{
				try
				{
					// get printer q info
					IList<IDictionary<string, string>> queueInfoList = await OsSpecificGlobal.Instance.GetPcSysPrintQueueInfoAsync();

					// for each q info, send artifact	
					foreach (IDictionary<string, string> dict in queueInfoList)
					{
						await AutoTracker.Instance.PostDataAsync(dict, "sys_printer_queueinfo");
					}
				}
				catch (Exception ex)
				{
					ReportException(ex);
				}
			}
		}

		/// <summary>
		/// Errors are caught here and not propagated, so a failure does not stop StartupAsync from
		/// going on to the print-queue step.
		/// </summary>
		public async Task TrackSystemInformationAsync()
		{
			using (Log.TraceMethod())
			{
				try
				{
					// get sys info
					IDictionary<string, string> dict = await OsSpecificGlobal.Instance.GetPcSysInfoAsync();

					// now send as artifact
					await AutoTracker.Instance.PostDataAsync(dict, "sys_info_base");


				}
				catch (Exception ex)
				{
					ReportException(ex);
				}
			}
		}
	}

}
