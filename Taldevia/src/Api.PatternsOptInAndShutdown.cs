/*
 * Declares part of the Api class: static validation patterns, plus public wrappers that forward
 * flush, opt-in, shutdown and GUID conversion to the AutoTracker singleton or to Biid. Each
 * wrapper traces its arguments through Log.TraceMethod, then catches any exception and passes it
 * to ReportException instead of letting it reach the caller. A caller therefore gets a finished
 * task or a fallback value: false for the opt-in query, "unknown" for the id.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Taldevia.PCL.Core.Anonymization;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Tracking;

// ReSharper disable All

namespace Taldevia
{

    public partial class Api
    {

        private static readonly LogHelper Log = new LogHelper(typeof(Api).FullName);

        /// <summary>
        /// The first and last characters must be neither space, ASCII control nor 0x80-0x9f; inner
        /// characters may include spaces but not controls. "My App" and "A" match, " My App" does
        /// not.
        /// </summary>
        private static readonly Regex RegexAppName = new Regex("^[^\\x00-\\x20\\x80-\\x9f]([^\\x00-\\x1f\\x80-\\x9f]*[^\\x00-\\x20\\x80-\\x9f])?$", RegexOptsIgnoreCase);

        /// <summary>
        /// Accepts "unknown", the value ToBiid falls back to, or exactly 64 characters from a-f and
        /// 0-9.
        /// </summary>
        private static readonly Regex RegexBiid = new Regex("^(unknown|[a-f0-9]{64})$", RegexOpts);

        /// <summary>
        /// Same as RegexAppName but wrapped in an optional group, so the empty string also matches;
        /// the two patterns below follow the same rule.
        /// </summary>
        private static readonly Regex RegexCampaignName = new Regex("^([^\\x00-\\x20\\x80-\\x9f]([^\\x00-\\x1f\\x80-\\x9f]*[^\\x00-\\x20\\x80-\\x9f])?)?$", RegexOptsIgnoreCase);

        private static readonly Regex RegexCampaignProductName = new Regex("^([^\\x00-\\x20\\x80-\\x9f]([^\\x00-\\x1f\\x80-\\x9f]*[^\\x00-\\x20\\x80-\\x9f])?)?$", RegexOptsIgnoreCase);

        private static readonly Regex RegexCampaignVariant = new Regex("^([^\\x00-\\x20\\x80-\\x9f]([^\\x00-\\x1f\\x80-\\x9f]*[^\\x00-\\x20\\x80-\\x9f])?)?$", RegexOptsIgnoreCase);

        private static readonly Regex RegexCodeName = new Regex("^[a-z]+$", RegexOpts);

        private static readonly Regex RegexControlName = new Regex("^[a-z0-9]([-\\w]*[a-z0-9])?$", RegexOptsIgnoreCase);

        /// <summary>
        /// Allows 1 to 128 characters with no control characters, so leading and trailing spaces
        /// pass here.
        /// </summary>
        private static readonly Regex RegexGlobalContext = new Regex("^[^\\x00-\\x1f\\x80-\\x9f]{1,128}$", RegexOptsIgnoreCase);

        private static readonly Regex RegexFlow = new Regex("^([a-z0-9](\\w*[a-z0-9])?)?$", RegexOptsIgnoreCase);

        private static readonly Regex RegexFormName = new Regex("^[a-z]+(_[a-z]+)?$", RegexOpts);

        /// <summary>
        /// Rejects control characters and the characters " * / : &lt; &gt; ? \ | anywhere in the
        /// name.
        /// </summary>
        private static readonly Regex RegexInstallerName = new Regex("^[^\\x00-\\x1f\"*/:<>?\\\\|\\x7f-\\x9f]+$", RegexOptsIgnoreCase);

        private static readonly Regex RegexInstallerVersion = new Regex("^[0-9]+\\.[0-9]+\\.[0-9]+(\\.[0-9]+)?$", RegexOpts);

        /// <summary>
        /// One or more backslash-separated segments, with an optional leading and trailing
        /// backslash: "\a\b\" matches, while "a/b" and "a\\b" fail.
        /// </summary>
        private static readonly Regex RegexLocalSettingsSubpath = new Regex("^(\\\\?[^\\x00-\\x1f\"*/:<>?\\\\|\\x7f-\\x9f]+(\\\\[^\\x00-\\x1f\"*/:<>?\\\\|\\x7f-\\x9f]+)*\\\\?)$", RegexOpts);

        private static readonly Regex RegexMode = new Regex("^([a-z0-9]+)((_[a-z0-9]+)?)*$", RegexOptsIgnoreCase);

        private static readonly Regex RegexOrgName = new Regex("^[a-z]+$", RegexOpts);

        private static readonly Regex RegexPaperSize = new Regex("^[^\\x00-\\x20\\x80-\\x9f]([^\\x00-\\x1f\\x80-\\x9f]*[^\\x00-\\x20\\x80-\\x9f])?$", RegexOptsIgnoreCase);

        private static readonly Regex RegexReportName = new Regex("^[a-z]+(_[a-z]+)?$", RegexOpts);

        private static readonly Regex RegexScreenName = new Regex("^[a-z0-9](\\w*[a-z0-9])?$", RegexOptsIgnoreCase);

        private static readonly Regex RegexScreenPath = new Regex("^([a-z0-9]\\w*(/[a-z0-9]\\w*)*)?$", RegexOptsIgnoreCase);

        /// <summary>
        /// Matches "success", "unknown", "error", "error_404" and "error_Timeout", but not "error_"
        /// or "error_4x".
        /// </summary>
        private static readonly Regex RegexTaskResult = new Regex("^(success|unknown|error(_(\\d+|[a-zA-Z][a-zA-Z0-9]*))?)$", RegexOpts);

        /// <summary>
        /// Only file, http and https schemes; a '?' or whitespace after the host makes the match
        /// fail.
        /// </summary>
        private static readonly Regex RegexUrlNoQuery = new Regex("^(file|https?)://[^/]+(/[^\\s?]*)?$", RegexOptsIgnoreCase);

        /// <summary>
        /// Unlike RegexUrlNoQuery, the scheme is optional, so "://host/path" matches, and ftp is
        /// allowed while file is not.
        /// </summary>
        private static readonly Regex RegexFileDownloadUrl = new Regex("^(ftp|https|http)?://[^/]+(/[^\\s?]*)?$", RegexOptsIgnoreCase);

        private static readonly Regex RegexVersion1Dot = new Regex("^\\d+\\.\\d+$", RegexOptsIgnoreCase);

        // -----------------------------------------------------------------------------------------------------

        public async Task FlushAsync(int timeoutMsec)
        {
            try
            {
                using (Log.TraceMethod(string.Format("timeoutMsec: {0}", timeoutMsec)))
                {
                    // A negative timeout is reported and replaced with the default, so the tracker
                    // never gets one; zero passes through unchanged.
                    if (timeoutMsec < 0)
                    {
                        ReportValidationErr(string.Format("invalid timeoutMsec arg: {0}", timeoutMsec));
                        timeoutMsec = PCL.Common.Constants.DefaultApiTimeout;
                    }
                    await AutoTracker.Instance.FlushAsync(timeoutMsec, CancellationToken.None);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the tracker are reported and swallowed, so awaiting this task
                // never throws.
                ReportException(ex);
            }
        }

        public async Task<bool> GetUserOptInAsync()
        {
            // Stays false if the tracker call throws, so failure reads as not opted in.
            bool result = false;

            try
            {
                using (Log.TraceMethod(null))
                {
                    result = await AutoTracker.Instance.GetUserOptInAsync();
                    Log.Trace(string.Format("...returns: {0}", result));
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return result;
        }

        public async Task SetUserOptInAsync(bool userHasOptedIn)
        {
            try
            {
                using (Log.TraceMethod(string.Format("userHasOptedIn: {0}", userHasOptedIn)))
                {
                    await AutoTracker.Instance.SetUserOptInAsync(userHasOptedIn);
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        public async Task ShutdownAsync(int timeoutMsec)
        {
            try
            {
                using (Log.TraceMethod(string.Format("timeoutMsec: {0}", timeoutMsec)))
                {
                    // Same guard as FlushAsync: -1 is reported and becomes DefaultApiTimeout
                    // before the tracker shuts down.
                    if (timeoutMsec < 0)
                    {
                        ReportValidationErr(string.Format("invalid timeoutMsec arg: {0}", timeoutMsec));
                        timeoutMsec = PCL.Common.Constants.DefaultApiTimeout;
                    }
                    await AutoTracker.Instance.ShutdownAsync(timeoutMsec, CancellationToken.None);
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        public static string ToBiid(Guid guid)
        {
            try
            {
                return Biid.ToBiid(guid);
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            // Reached only when Biid.ToBiid throws; the value still matches RegexBiid.
            return "unknown";
        }

    }

}
