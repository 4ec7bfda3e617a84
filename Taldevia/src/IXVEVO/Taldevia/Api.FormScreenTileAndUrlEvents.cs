/*
 * Turns app activity (form submissions, report generation, screen displays, tile and hyperlink
 * clicks, and URLs loaded in a web control) into eventing events and posts them through the shared
 * AutoTracker instance. Each method opens a trace scope for its arguments and checks them against
 * the shared regex rules. Only if every check passes does it build a label string, wrap it in an
 * eventing object, and add a context built from the local and global context. It then makes the
 * event through an actor and awaits posting. Exceptions are passed to ReportException and never
 * reach the caller, so a failed track call does not fail the caller.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

using Taldevia.PCL.Core;
using Taldevia.PCL.Crypto;
using Taldevia.PCL.Config;
using Taldevia.PCL.Eventing;
using Taldevia.PCL.Eventing.EventingActors;
using Taldevia.PCL.Eventing.EventingObjects;
using Taldevia.PCL.Tracking;

#pragma warning disable 1591 // missing XML comment

namespace IXVEVO.Taldevia {
#region TALDEVIA  API  CLASS

public partial class Api {

    /// <summary>
    /// Records a user form submission whose label is built from organization, code, form name and
    /// version, with the details dictionary attached.
    /// </summary>
    public static async Task FormSubmittedAsync(string orgName, string codeName, string formName, string version, IDictionary<string, string> details, IDictionary<string, string> localContext, string globalContext) {
        // The trace scope wraps the whole body, including the catch, so it is disposed even when
        // validation fails or posting throws; dictionaries are logged only by size.
        using (Log.TraceMethod(string.Format("orgName: {0}, codeName: {1}, formName: {2}, version: {3}, details: {4}, localContext: {5}, globalContext: {6}", SafeEnquote(orgName), SafeEnquote(codeName), SafeEnquote(formName), SafeEnquote(version), SafeSize(details), SafeSize(localContext), SafeEnquote(globalContext)), "FormSubmittedAsync")) {
            try {
                var ok = true;
                // Because the checks use &= and not &&, every validation still runs after a
                // failure, so all bad arguments are reported in one call, not just the first.
                ok &= ValidateRequiredArg(orgName, "orgName", RegexOrgName, "FormSubmittedAsync");
                ok &= ValidateRequiredArg(codeName, "codeName", RegexCodeName, "FormSubmittedAsync");
                ok &= ValidateRequiredArg(formName, "formName", RegexFormName, "FormSubmittedAsync");
                ok &= ValidateRequiredArg(version, "version", RegexVersion1Dot, "FormSubmittedAsync");
                // Details are only null-checked here, not matched by content; the result of
                // ReportValidationErr is folded into ok like the other checks.
                if (details == null)    ok &= ReportValidationErr("invalid details arg: (null)", "FormSubmittedAsync");
                // The global context is optional, while localContext is not validated at all and
                // goes straight to CreateContext.
                ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext, "FormSubmittedAsync");
                // When any check fails, nothing is posted and the method returns normally; the
                // reports made during validation are the only sign of it.
                if (ok) {
                    // For example, orgName "org", codeName "app", formName "signup" and version
                    // "1.0" give the label "x-org_app_form_signup/1.0".
                    var label = string.Format("x-{0}_{1}_form_{2}/{3}", orgName, codeName, formName, version);
                    var eventingObject = new GenericForm(label, details);
                    var context = CreateContext(localContext, globalContext);
                    var eventingEvent = EventingActors.EventingUser.Submitted(eventingObject, context);
                    // Awaiting the post keeps its exceptions inside this try, so they reach
                    // ReportException rather than the caller.
                    await AutoTracker.Instance.PostEventAsync(eventingEvent);
                }
            } catch (Exception e) {
                // Every exception is swallowed after reporting, so callers never see a failure
                // from this method.
                ReportException(e, "FormSubmittedAsync");
            }
        }
    }

    /// <summary>
    /// Records a user click on a hyperlink control, addressed by an optional flow, path and mode
    /// around a required screen and control name.
    /// </summary>
    public async Task HyperlinkClickedAsync(string flow, string screenPath, string screenName, string mode, string controlName, IDictionary<string, string> localContext, string globalContext) {
        using (Log.TraceMethod(string.Format("flow: {0}, screenPath: {1}, screenName: {2}, mode: {3}, controlName: {4}, localContext: {5}, globalContext: {6}", SafeEnquote(flow), SafeEnquote(screenPath), SafeEnquote(screenName), SafeEnquote(mode), SafeEnquote(controlName), SafeSize(localContext), SafeEnquote(globalContext)), "HyperlinkClickedAsync")) {
            try {
                var ok = true;
                ok &= ValidateOptionalArg(flow, "flow", RegexFlow, "HyperlinkClickedAsync");
                ok &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath, "HyperlinkClickedAsync");
                ok &= ValidateRequiredArg(screenName, "screenName", RegexScreenName, "HyperlinkClickedAsync");
                ok &= ValidateOptionalArg(mode, "mode", RegexMode, "HyperlinkClickedAsync");
                ok &= ValidateRequiredArg(controlName, "controlName", RegexControlName, "HyperlinkClickedAsync");
                ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext, "HyperlinkClickedAsync");
                if (ok) {
                    // The label is built as a path, and each optional part is added only when it
                    // is non-empty. For example, flow "checkout", screenPath "cart", screenName
                    // "summary", mode "edit" and controlName "help" give
                    // "/checkout.flow/cart/summary-edit#url_help", while only screenName and
                    // controlName give "/summary#url_help".
                    var label = string.Empty;
                    if (!string.IsNullOrEmpty(flow)) label += string.Format("/{0}.flow", flow);
                    if (!string.IsNullOrEmpty(screenPath)) label += string.Format("/{0}", screenPath);
                    label += string.Format("/{0}", screenName);
                    if (!string.IsNullOrEmpty(mode)) label += string.Format("-{0}", mode);
                    // The "url_" prefix on the fragment keeps a hyperlink label distinct from a
                    // tile label for the same control, which uses just "#name".
                    label += string.Format("#url_{0}", controlName);
                    var eventingObject = new EventingHyperlink(label);
                    var context = CreateContext(localContext, globalContext);
                    // Hyperlinks and tiles share the user Clicked actor and differ only in their
                    // eventing object and label fragment.
                    var eventingEvent = EventingActors.EventingUser.Clicked(eventingObject, context);
                    await AutoTracker.Instance.PostEventAsync(eventingEvent);
                }
            } catch (Exception e) {
                ReportException(e, "HyperlinkClickedAsync");
            }
        }
    }

    /// <summary>
    /// Records that the app generated a report, with the same checks and label scheme as a form
    /// submission but a "report" segment and the app actor.
    /// </summary>
    public async Task ReportGeneratedAsync(string orgName, string codeName, string reportName, string version, IDictionary<string, string> details, IDictionary<string, string> localContext, string globalContext) {
        using (Log.TraceMethod(string.Format("orgName: {0}, codeName: {1}, reportName: {2}, version: {3}, details: {4}, localContext: {5}, globalContext: {6}", SafeEnquote(orgName), SafeEnquote(codeName), SafeEnquote(reportName), SafeEnquote(version), SafeSize(details), SafeSize(localContext), SafeEnquote(globalContext)), "ReportGeneratedAsync")) {
            try {
                var ok = true;
                ok &= ValidateRequiredArg(orgName, "orgName", RegexOrgName, "ReportGeneratedAsync");
                ok &= ValidateRequiredArg(codeName, "codeName", RegexCodeName, "ReportGeneratedAsync");
                ok &= ValidateRequiredArg(reportName, "reportName", RegexReportName, "ReportGeneratedAsync");
                ok &= ValidateRequiredArg(version, "version", RegexVersion1Dot, "ReportGeneratedAsync");
                if (details == null)    ok &= ReportValidationErr("invalid details arg: (null)", "ReportGeneratedAsync");
                ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext, "ReportGeneratedAsync");
                if (ok) {
                    // For example, "org", "app", "sales" and "2.1" give
                    // "x-org_app_report_sales/2.1".
                    var label = string.Format("x-{0}_{1}_report_{2}/{3}", orgName, codeName, reportName, version);
                    var eventingObject = new GenericReport(label, details);
                    var context = CreateContext(localContext, globalContext);
                    // Generation is raised by the app actor, not the user actor, unlike form
                    // submission.
                    var eventingEvent = EventingActors.EventingApp.Generated(eventingObject, context);
                    await AutoTracker.Instance.PostEventAsync(eventingEvent);
                }
            } catch (Exception e) {
                ReportException(e, "ReportGeneratedAsync");
            }
        }
    }

    /// <summary>
    /// Records that the app displayed a screen, using the same path-style label as the click
    /// methods but with no control fragment.
    /// </summary>
    public async Task ScreenDisplayedAsync(string flow, string screenPath, string screenName, string mode, IDictionary<string, string> localContext, string globalContext) {
        using (Log.TraceMethod(string.Format("flow: {0}, screenPath: {1}, screenName: {2}, mode: {3}, localContext: {4}, globalContext: {5}", SafeEnquote(flow), SafeEnquote(screenPath), SafeEnquote(screenName), SafeEnquote(mode), SafeSize(localContext), SafeEnquote(globalContext)), "ScreenDisplayedAsync")) {
            try {
                var ok = true;
                ok &= ValidateOptionalArg(flow, "flow", RegexFlow, "ScreenDisplayedAsync");
                ok &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath, "ScreenDisplayedAsync");
                ok &= ValidateRequiredArg(screenName, "screenName", RegexScreenName, "ScreenDisplayedAsync");
                ok &= ValidateOptionalArg(mode, "mode", RegexMode, "ScreenDisplayedAsync");
                ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext, "ScreenDisplayedAsync");
                if (ok) {
                    // For example, flow "checkout", screenName "summary" and no path or mode give
                    // "/checkout.flow/summary".
                    var label = string.Empty;
                    if (!string.IsNullOrEmpty(flow)) label += string.Format("/{0}.flow", flow);
                    if (!string.IsNullOrEmpty(screenPath)) label += string.Format("/{0}", screenPath);
                    label += string.Format("/{0}", screenName);
                    if (!string.IsNullOrEmpty(mode)) label += string.Format("-{0}", mode);
                    // Any change to this label scheme should be mirrored in the click methods so
                    // screen and control labels keep the same prefix.
                    var eventingObject = new EventingScreen(label);
                    var context = CreateContext(localContext, globalContext);
                    var eventingEvent = EventingActors.EventingApp.Displayed(eventingObject, context);
                    await AutoTracker.Instance.PostEventAsync(eventingEvent);
                }
            } catch (Exception e) {
                ReportException(e, "ScreenDisplayedAsync");
            }
        }
    }
    
    /// <summary>
    /// Records a user click on a tile control, with the same required and optional arguments as a
    /// hyperlink click.
    /// </summary>
    public async Task TileClickedAsync(string flow, string screenPath, string screenName, string mode, string controlName, IDictionary<string, string> localContext, string globalContext) {
        using (Log.TraceMethod(string.Format("flow: {0}, screenPath: {1}, screenName: {2}, mode: {3}, controlName: {4}, localContext: {5}, globalContext: {6}", SafeEnquote(flow), SafeEnquote(screenPath), SafeEnquote(screenName), SafeEnquote(mode), SafeEnquote(controlName), SafeSize(localContext), SafeEnquote(globalContext)), "TileClickedAsync")) {
            try {
                var ok = true;
                ok &= ValidateOptionalArg(flow, "flow", RegexFlow, "TileClickedAsync");
                ok &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath, "TileClickedAsync");
                ok &= ValidateRequiredArg(screenName, "screenName", RegexScreenName, "TileClickedAsync");
                ok &= ValidateOptionalArg(mode, "mode", RegexMode, "TileClickedAsync");
                ok &= ValidateRequiredArg(controlName, "controlName", RegexControlName, "TileClickedAsync");
                ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext, "TileClickedAsync");
                if (ok) {
                    var label = string.Empty;
                    if (!string.IsNullOrEmpty(flow)) label += string.Format("/{0}.flow", flow);
                    if (!string.IsNullOrEmpty(screenPath)) label += string.Format("/{0}", screenPath);
                    label += string.Format("/{0}", screenName);
                    if (!string.IsNullOrEmpty(mode)) label += string.Format("-{0}", mode);
                    // Unlike hyperlinks, the control name follows "#" directly, e.g.
                    // "/summary#buy".
                    label += string.Format("#{0}", controlName);
                    var eventingObject = new EventingTile(label);
                    var context = CreateContext(localContext, globalContext);
                    var eventingEvent = EventingActors.EventingUser.Clicked(eventingObject, context);
                    await AutoTracker.Instance.PostEventAsync(eventingEvent);
                }
            } catch (Exception e) {
                ReportException(e, "TileClickedAsync");
            }
        }
    }

    /// <summary>
    /// Records a URL displayed in a web control; no argument is validated here, so any URL, or
    /// none, is posted.
    /// </summary>
    public async Task UrlLoadedInWebControlAsync(Uri url, IDictionary<string, string> localContext, string globalContext) {
        using (Log.TraceMethod(string.Format("url: {0}, localContext: {1}, globalContext: {2}", SafeEnquote(url), SafeSize(localContext), SafeEnquote(globalContext)), "UrlLoadedInWebControlAsync")) {
            try {
                // A null url gives a null label, which is passed straight to EventingUrl;
                // otherwise the label is the URI's ToString form.
                var label = (url != null) ? url.ToString() : null;
                var eventingObject = new EventingUrl(label);
                var context = CreateContext(localContext, globalContext);
                // URL loads are raised by the device actor with Displayed, separate from the app
                // actor used for screens.
                var eventingEvent = EventingActors.EventingDevice.Displayed(eventingObject, context);
                await AutoTracker.Instance.PostEventAsync(eventingEvent);
            } catch (Exception e) {
                // As in the other methods, failures, including any from a null label, are reported
                // and not rethrown.
                ReportException(e, "UrlLoadedInWebControlAsync");
            }
        }
    }

}

#endregion


} // namespace IXVEVO.Taldevia

#pragma warning restore 1591 // missing XML comment
