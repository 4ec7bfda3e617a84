/*
 * Turns checkbox toggles, form submissions, hyperlink clicks, generated reports and displayed
 * screens into PCL eventing events and posts them to the shared AutoTracker instance. Each method
 * runs the same steps: open a trace scope, validate its string arguments, build a resource path or
 * identifier from them, wrap it in an eventing object, pair it with a context from CreateContext,
 * and await PostEventAsync. Exceptions from any step, including the awaited post, are caught and
 * handed to ReportException instead of escaping directly.
 */
namespace Taldevia
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public partial class Api
    {
        /// <summary>
        /// Posts a Checked or Unchecked user event for the control named by the path arguments,
        /// chosen by isChecked.
        /// </summary>
        public static async Task CheckboxChangedAsync(bool isChecked, string flow, string screenPath, string screenName, string mode, string controlName, IDictionary<string, string> localContext, string globalContext)
        {
            try
            {
                // The trace scope wraps validation and posting, so it is disposed only after the
                // awaited post finishes. Dictionaries are logged through SafeSize rather than
                // being quoted in full.
                using (Log.TraceMethod($"isChecked: {isChecked}, flow: {SafeEnquote(flow)}, screenPath: {SafeEnquote(screenPath)}, screenName: {SafeEnquote(screenName)}, mode: {SafeEnquote(mode)}, controlName: {SafeEnquote(controlName)}, localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
                {
                    // The non-short-circuit & makes every validator run even after one fails, so
                    // each bad argument gets its own call before the method gives up. localContext
                    // is not validated here and goes straight to CreateContext.
                    if (ValidateOptionalArg(flow, "flow", RegexFlow, "CheckboxChangedAsync") & ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath, "CheckboxChangedAsync") & ValidateRequiredArg(screenName, "screenName", RegexScreenName, "CheckboxChangedAsync") & ValidateOptionalArg(mode, "mode", RegexMode, "CheckboxChangedAsync") & ValidateRequiredArg(controlName, "controlName", RegexControlName, "CheckboxChangedAsync") & ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext, "CheckboxChangedAsync"))
                    {
                        string resource = string.Empty;
                        // Empty strings are treated like null, so an empty flow, screenPath or
                        // mode simply leaves out its segment.
                        if (!string.IsNullOrEmpty(flow))
                        {
                            resource = resource + "/" + flow + ".flow";
                        }
                        if (!string.IsNullOrEmpty(screenPath))
                        {
                            resource = resource + "/" + screenPath;
                        }
                        // screenName is the one path segment that is always appended. With no flow
                        // or screenPath, the path is just "/" plus the screen name.
                        resource = (resource + "/" + screenName);
                        if (!string.IsNullOrEmpty(mode))
                        {
                            resource = resource + "-" + mode;
                        }
                        // Example: flow "checkout", screenPath "cart/step", screenName "review",
                        // mode "edit" and controlName "agree" give
                        // "/checkout.flow/cart/step/review-edit#agree".
                        resource = resource + "#" + controlName;
                        PCL.Eventing.EventingObjects.EventingCheckbox checkbox = new PCL.Eventing.EventingObjects.EventingCheckbox(resource, null);
                        PCL.Eventing.EventContext context = CreateContext(localContext, globalContext);
                        // The same checkbox object and context are used for both states. Only the
                        // actor method differs.
                        PCL.Eventing.EventingEvent evt = isChecked ? PCL.Eventing.EventingActors.EventingUser.Checked(checkbox, context) : PCL.Eventing.EventingActors.EventingUser.Unchecked(checkbox, context);
                        // Awaiting inside the try means a failed post is caught below rather than
                        // surfacing as a faulted task.
                        await PCL.Tracking.AutoTracker.Instance.PostEventAsync(evt);
                    }
                }
            }
            catch (Exception ex)
            {
                // The method name is passed so the report can identify which entry point failed.
                ReportException(ex, "CheckboxChangedAsync");
            }
        }

        /// <summary>
        /// Posts a Submitted user event for a form, identified by organisation, code name, form
        /// name and version, and carrying the caller's details dictionary.
        /// </summary>
        public static async Task FormSubmittedAsync(string orgName, string codeName, string formName, string version, IDictionary<string, string> details, IDictionary<string, string> localContext, string globalContext)
        {
            try
            {
                using (Log.TraceMethod($"orgName: {SafeEnquote(orgName)}, codeName: {SafeEnquote(codeName)}, formName: {SafeEnquote(formName)}, version: {SafeEnquote(version)}, details: {SafeSize(details)}, localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
                {
                    // Each check is folded into valid with &=, so all checks run and valid ends
                    // true only if every one returned true.
                    bool valid = true;
                    valid &= ValidateRequiredArg(orgName, "orgName", RegexOrgName, "FormSubmittedAsync");
                    valid &= ValidateRequiredArg(codeName, "codeName", RegexCodeName, "FormSubmittedAsync");
                    valid &= ValidateRequiredArg(formName, "formName", RegexFormName, "FormSubmittedAsync");
                    valid &= ValidateRequiredArg(version, "version", RegexVersion1Dot, "FormSubmittedAsync");
                    // details has no regex to check, so only null is rejected. An empty dictionary
                    // passes. The return value of ReportValidationErr is folded into valid like
                    // the other checks.
                    if (details == null)
                    {
                        valid &= ReportValidationErr("invalid details arg: (null)", "FormSubmittedAsync");
                    }
                    valid &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext, "FormSubmittedAsync");
                    if (valid)
                    {
                        // Example: orgName "org1", codeName "app", formName "signup" and version
                        // "1.0" give "x-org1_app_form_signup/1.0".
                        PCL.Eventing.GenericForm form = new PCL.Eventing.GenericForm("x-" + orgName + "_" + codeName + "_form_" + formName + "/" + version, details);
                        PCL.Eventing.EventContext context = CreateContext(localContext, globalContext);
                        // Forms are attributed to the user actor, unlike reports, which use the
                        // app actor.
                        PCL.Eventing.EventingEvent evt = PCL.Eventing.EventingActors.EventingUser.Submitted(form, context);
                        await PCL.Tracking.AutoTracker.Instance.PostEventAsync(evt);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex, "FormSubmittedAsync");
            }
        }

        /// <summary>
        /// Records a hyperlink click. It uses the same path rules as the checkbox and button
        /// methods, but the control part is prefixed with "url_".
        /// </summary>
        public static async Task HyperlinkClickedAsync(string flow, string screenPath, string screenName, string mode, string controlName, IDictionary<string, string> localContext, string globalContext)
        {
            try
            {
                using (Log.TraceMethod($"flow: {SafeEnquote(flow)}, screenPath: {SafeEnquote(screenPath)}, screenName: {SafeEnquote(screenName)}, mode: {SafeEnquote(mode)}, controlName: {SafeEnquote(controlName)}, localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
                {
                    // Runs the same validation set as the checkbox method, with controlName
                    // required.
                    if (ValidateOptionalArg(flow, "flow", RegexFlow, "HyperlinkClickedAsync") & ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath, "HyperlinkClickedAsync") & ValidateRequiredArg(screenName, "screenName", RegexScreenName, "HyperlinkClickedAsync") & ValidateOptionalArg(mode, "mode", RegexMode, "HyperlinkClickedAsync") & ValidateRequiredArg(controlName, "controlName", RegexControlName, "HyperlinkClickedAsync") & ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext, "HyperlinkClickedAsync"))
                    {
                        string resource = string.Empty;
                        if (!string.IsNullOrEmpty(flow))
                        {
                            resource = resource + "/" + flow + ".flow";
                        }
                        if (!string.IsNullOrEmpty(screenPath))
                        {
                            resource = resource + "/" + screenPath;
                        }
                        resource = (resource + "/" + screenName);
                        if (!string.IsNullOrEmpty(mode))
                        {
                            resource = resource + "-" + mode;
                        }
                        // Example: screenName "home" and controlName "help", with no other
                        // segments, give "/home#url_help".
                        resource = resource + "#url_" + controlName;
                        PCL.Eventing.EventingObjects.EventingHyperlink hyperlink = new PCL.Eventing.EventingObjects.EventingHyperlink(resource, null);
                        PCL.Eventing.EventContext context = CreateContext(localContext, globalContext);
                        PCL.Eventing.EventingEvent evt = PCL.Eventing.EventingActors.EventingUser.Clicked(hyperlink, context);
                        await PCL.Tracking.AutoTracker.Instance.PostEventAsync(evt);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex, "HyperlinkClickedAsync");
            }
        }

        /// <summary>
        /// Posts a Generated app event for a report. It is validated and built the same way as a
        /// form submission, except that the identifier uses "_report_".
        /// </summary>
        public static async Task ReportGeneratedAsync(string orgName, string codeName, string reportName, string version, IDictionary<string, string> details, IDictionary<string, string> localContext, string globalContext)
        {
            try
            {
                using (Log.TraceMethod($"orgName: {SafeEnquote(orgName)}, codeName: {SafeEnquote(codeName)}, reportName: {SafeEnquote(reportName)}, version: {SafeEnquote(version)}, details: {SafeSize(details)}, localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
                {
                    bool valid = true;
                    valid &= ValidateRequiredArg(orgName, "orgName", RegexOrgName, "ReportGeneratedAsync");
                    valid &= ValidateRequiredArg(codeName, "codeName", RegexCodeName, "ReportGeneratedAsync");
                    valid &= ValidateRequiredArg(reportName, "reportName", RegexReportName, "ReportGeneratedAsync");
                    valid &= ValidateRequiredArg(version, "version", RegexVersion1Dot, "ReportGeneratedAsync");
                    if (details == null)
                    {
                        // As with forms, only a null details dictionary is rejected. Its contents
                        // are not checked.
                        valid &= ReportValidationErr("invalid details arg: (null)", "ReportGeneratedAsync");
                    }
                    valid &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext, "ReportGeneratedAsync");
                    if (valid)
                    {
                        // Example: orgName "org1", codeName "app", reportName "sales" and version
                        // "2.1" give "x-org1_app_report_sales/2.1".
                        PCL.Eventing.GenericReport report = new PCL.Eventing.GenericReport("x-" + orgName + "_" + codeName + "_report_" + reportName + "/" + version, details);
                        PCL.Eventing.EventContext context = CreateContext(localContext, globalContext);
                        // Report generation is attributed to EventingApp, not EventingUser.
                        PCL.Eventing.EventingEvent evt = PCL.Eventing.EventingActors.EventingApp.Generated(report, context);
                        await PCL.Tracking.AutoTracker.Instance.PostEventAsync(evt);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex, "ReportGeneratedAsync");
            }
        }

        /// <summary>
        /// Posts a Displayed app event for a screen. It takes no control name, so the resource has
        /// no "#" fragment.
        /// </summary>
        public static async Task ScreenDisplayedAsync(string flow, string screenPath, string screenName, string mode, IDictionary<string, string> localContext, string globalContext)
        {
            try
            {
                using (Log.TraceMethod($"flow: {SafeEnquote(flow)}, screenPath: {SafeEnquote(screenPath)}, screenName: {SafeEnquote(screenName)}, mode: {SafeEnquote(mode)}, localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
                {
                    // Only screenName is required here. flow, screenPath, mode and globalContext
                    // are optional.
                    if (ValidateOptionalArg(flow, "flow", RegexFlow, "ScreenDisplayedAsync") & ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath, "ScreenDisplayedAsync") & ValidateRequiredArg(screenName, "screenName", RegexScreenName, "ScreenDisplayedAsync") & ValidateOptionalArg(mode, "mode", RegexMode, "ScreenDisplayedAsync") & ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext, "ScreenDisplayedAsync"))
                    {
                        string resource = string.Empty;
                        if (!string.IsNullOrEmpty(flow))
                        {
                            resource = resource + "/" + flow + ".flow";
                        }
                        if (!string.IsNullOrEmpty(screenPath))
                        {
                            resource = resource + "/" + screenPath;
                        }
                        resource = (resource + "/" + screenName);
                        if (!string.IsNullOrEmpty(mode))
                        {
                            // Example: flow "onboarding", screenName "welcome" and mode "dark"
                            // give "/onboarding.flow/welcome-dark".
                            resource = resource + "-" + mode;
                        }
                        // The screen resource is the same path the control methods build before
                        // they add their "#" part, so control events can be matched to the screen
                        // they sit on.
                        PCL.Eventing.EventingObjects.EventingScreen screen = new PCL.Eventing.EventingObjects.EventingScreen(resource, null);
                        PCL.Eventing.EventContext context = CreateContext(localContext, globalContext);
                        PCL.Eventing.EventingEvent evt = PCL.Eventing.EventingActors.EventingApp.Displayed(screen, context);
                        await PCL.Tracking.AutoTracker.Instance.PostEventAsync(evt);
                    }
                }
            }
            catch (Exception ex)
            {
                // Validation failures do not reach this handler. They return false earlier and
                // nothing is posted.
                ReportException(ex, "ScreenDisplayedAsync");
            }
        }
    }
}
