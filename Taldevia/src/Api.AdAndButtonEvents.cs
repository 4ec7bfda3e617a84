// ReSharper disable all

namespace Taldevia
{
    //-------------------------------------------------------------------------
    // Imports
    //-------------------------------------------------------------------------
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Taldevia.PCL.Core.RestApi;
    using Taldevia.PCL.Tracking;
    using Taldevia.PCL;
    using Taldevia.PCL.Eventing;
    using Taldevia.PCL.Eventing.EventingActors;
    using Taldevia.PCL.Eventing.EventingObjects;

    public partial class Api
    {
        /// <summary>
        /// Records a 'clicked' event for the specified ad.
        /// </summary>
        /// <param name="adType">The ad type.</param>
        /// <param name="product">The product name.</param>
        /// <param name="name">The campaign name.</param>
        /// <param name="variant">The campaign variant.</param>
        /// <param name="flow">The clinical flow containing the source control.</param>
        /// <param name="screenPath">The screen path containing the source control (relative to the 'flow').</param>
        /// <param name="screenName">The screen name containing the source control (relative to the 'flow' and 'screenPath').</param>
        /// <param name="mode">The screen mode containing the source control.</param>
        /// <param name="controlName">The name of the source control.</param>
        /// <param name="localContext">A set of name-value pairs providing additional details to be associated with the event.</param>
        /// <param name="globalContext">Additional details about the current context in the form of a string.</param>
        public async Task AdClickedAsync(AdType adType, string product, string name, string variant, string flow, string screenPath, string screenName, string mode, string controlName, IDictionary<string, string> localContext, string globalContext)
        {
            // The trace scope wraps the whole method, including the catch, so reported exceptions
            // fall inside the traced call. localContext is logged through SafeSize rather than by
            // its pairs.
            using (Log.TraceMethod($"adType: {adType}, product: {SafeEnquote(product)}, name: {SafeEnquote(name)}, variant: {SafeEnquote(variant)}, flow: {SafeEnquote(flow)}, screenPath: {SafeEnquote(screenPath)}, screenName: {SafeEnquote(screenName)}, mode: {SafeEnquote(mode)}, controlName: {SafeEnquote(controlName)}, localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
            {
                try
                {
                    // pass starts true and only ever gets ANDed, so any single failed check blocks
                    // the event while the checks after it still run.
                    bool pass = true;
                    //------------------------------
                    // validate args
                    //------------------------------
                    if (!Enum.IsDefined(typeof(AdType), adType)) { pass &= ReportValidationErr($"invalid adType arg: {adType}"); }
                    // Compound &= does not short-circuit, so every argument is checked and each
                    // bad one is reported in one call rather than stopping at the first.
                    pass &= ValidateRequiredArg(product, nameof(product), RegexCampaignProductName);
                    pass &= ValidateRequiredArg(name, nameof(name), RegexCampaignName);
                    pass &= ValidateRequiredArg(variant, nameof(variant), RegexCampaignVariant);
                    // flow, screenPath, mode and globalContext are optional and go through
                    // ValidateOptionalArg; the others are required. localContext is not checked
                    // here and goes straight to CreateContext.
                    pass &= ValidateOptionalArg(flow, nameof(flow), RegexFlow);
                    pass &= ValidateOptionalArg(screenPath, nameof(screenPath), RegexScreenPath);
                    pass &= ValidateRequiredArg(screenName, nameof(screenName), RegexScreenName);
                    pass &= ValidateOptionalArg(mode, nameof(mode), RegexMode);
                    pass &= ValidateRequiredArg(controlName, nameof(controlName), RegexControlName);
                    pass &= ValidateOptionalArg(globalContext, nameof(globalContext), RegexGlobalContext);
                    //------------------------------
                    // if no validation errors, send a tracking event
                    //------------------------------
                    if (pass)
                    {
                        string source = string.Empty;
                        // The source key is built in a fixed order: optional flow with ".flow",
                        // optional screen path, required screen name, optional "-mode", then
                        // "#control". For flow "intake", screenPath "vitals/bp", screenName
                        // "entry", mode "edit", controlName "save" this gives
                        // "/intake.flow/vitals/bp/entry-edit#save"; with flow, path and mode empty
                        // or null it is "/entry#save".
                        if (!string.IsNullOrEmpty(flow)) source += "/" + flow + ".flow";
                        if (!string.IsNullOrEmpty(screenPath)) source += "/" + screenPath;
                        // screenName and controlName passed validation as required, so these
                        // segments are always appended; only flow, screenPath and mode may be
                        // skipped when null or empty.
                        source += "/" + screenName;
                        if (!string.IsNullOrEmpty(mode)) source += "-" + mode;
                        source += "#" + controlName;
                        // The ad methods differ only in the event factory used below; the
                        // validation and source building must stay identical across all four so
                        // the same ad gets the same source key.
                        EventingAd ad = new EventingAd(source, new AdEventDetails(ToInternal(adType), product, name, variant));
                        EventContext context = CreateContext(localContext, globalContext);
                        EventingEvent eventingEvent = EventingUser.Clicked(ad, context);
                        // Awaited inside the try so that a failure while posting is caught and
                        // reported like a synchronous one.
                        await AutoTracker.Instance.PostEventAsync(eventingEvent);
                    }
                }
                catch (Exception e)
                {
                    // Every failure, including ones raised while building the context or posting
                    // the event, ends here and is reported instead of thrown. The caller's task
                    // therefore completes normally even when nothing was recorded.
                    ReportException(e);
                }
            }
        }
        /// <summary>
        /// Records a 'closed' event for the specified ad.
        /// </summary>
        /// <param name="adType">The ad type.</param>
        /// <param name="product">The product name.</param>
        /// <param name="name">The campaign name.</param>
        /// <param name="variant">The campaign variant.</param>
        /// <param name="flow">The clinical flow containing the source control.</param>
        /// <param name="screenPath">The screen path containing the source control (relative to the 'flow').</param>
        /// <param name="screenName">The screen name containing the source control (relative to the 'flow' and 'screenPath').</param>
        /// <param name="mode">The screen mode containing the source control.</param>
        /// <param name="controlName">The name of the source control.</param>
        /// <param name="localContext">A set of name-value pairs providing additional details to be associated with the event.</param>
        /// <param name="globalContext">Additional details about the current context in the form of a string.</param>
        public async Task AdClosedAsync(AdType adType, string product, string name, string variant, string flow, string screenPath, string screenName, string mode, string controlName, IDictionary<string, string> localContext, string globalContext)
        {
            using (Log.TraceMethod($"adType: {adType}, product: {SafeEnquote(product)}, name: {SafeEnquote(name)}, variant: {SafeEnquote(variant)}, flow: {SafeEnquote(flow)}, screenPath: {SafeEnquote(screenPath)}, screenName: {SafeEnquote(screenName)}, mode: {SafeEnquote(mode)}, controlName: {SafeEnquote(controlName)}, localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
            {
                try
                {
                    bool pass = true;
                    //------------------------------
                    // validate args
                    //------------------------------
                    if (!Enum.IsDefined(typeof(AdType), adType)) { pass &= ReportValidationErr($"invalid adType arg: {adType}"); }
                    pass &= ValidateRequiredArg(product, nameof(product), RegexCampaignProductName);
                    pass &= ValidateRequiredArg(name, nameof(name), RegexCampaignName);
                    pass &= ValidateRequiredArg(variant, nameof(variant), RegexCampaignVariant);
                    pass &= ValidateOptionalArg(flow, nameof(flow), RegexFlow);
                    pass &= ValidateOptionalArg(screenPath, nameof(screenPath), RegexScreenPath);
                    pass &= ValidateRequiredArg(screenName, nameof(screenName), RegexScreenName);
                    pass &= ValidateOptionalArg(mode, nameof(mode), RegexMode);
                    pass &= ValidateRequiredArg(controlName, nameof(controlName), RegexControlName);
                    pass &= ValidateOptionalArg(globalContext, nameof(globalContext), RegexGlobalContext);
                    //------------------------------
                    // if no validation errors, send a tracking event
                    //------------------------------
                    if (pass)
                    {
                        string source = string.Empty;
                        if (!string.IsNullOrEmpty(flow)) source += "/" + flow + ".flow";
                        if (!string.IsNullOrEmpty(screenPath)) source += "/" + screenPath;
                        source += "/" + screenName;
                        if (!string.IsNullOrEmpty(mode)) source += "-" + mode;
                        source += "#" + controlName;
                        // Same source key and ad details as the clicked and displayed methods;
                        // only the factory differs.
                        EventingAd ad = new EventingAd(source, new AdEventDetails(ToInternal(adType), product, name, variant));
                        EventContext context = CreateContext(localContext, globalContext);
                        EventingEvent eventingEvent = EventingUser.Closed(ad, context);
                        await AutoTracker.Instance.PostEventAsync(eventingEvent);
                    }
                }
                catch (Exception e)
                {
                    // Failures are reported, never rethrown, so the returned task does not fault.
                    ReportException(e);
                }
            }
        }
        /// <summary>
        /// Records a 'displayed' event for the specified ad.
        /// </summary>
        /// <param name="adType">The ad type.</param>
        /// <param name="product">The product name.</param>
        /// <param name="name">The campaign name.</param>
        /// <param name="variant">The campaign variant.</param>
        /// <param name="flow">The clinical flow containing the source control.</param>
        /// <param name="screenPath">The screen path containing the source control (relative to the 'flow').</param>
        /// <param name="screenName">The screen name containing the source control (relative to the 'flow' and 'screenPath').</param>
        /// <param name="mode">The screen mode containing the source control.</param>
        /// <param name="controlName">The name of the source control.</param>
        /// <param name="localContext">A set of name-value pairs providing additional details to be associated with the event.</param>
        /// <param name="globalContext">Additional details about the current context in the form of a string.</param>
        public async Task AdDisplayedAsync(AdType adType, string product, string name, string variant, string flow, string screenPath, string screenName, string mode, string controlName, IDictionary<string, string> localContext, string globalContext)
        {
            using (Log.TraceMethod($"adType: {adType}, product: {SafeEnquote(product)}, name: {SafeEnquote(name)}, variant: {SafeEnquote(variant)}, flow: {SafeEnquote(flow)}, screenPath: {SafeEnquote(screenPath)}, screenName: {SafeEnquote(screenName)}, mode: {SafeEnquote(mode)}, controlName: {SafeEnquote(controlName)}, localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
            {
                try
                {
                    bool pass = true;
                    //------------------------------
                    // validate args
                    //------------------------------
                    if (!Enum.IsDefined(typeof(AdType), adType)) { pass &= ReportValidationErr($"invalid adType arg: {adType}"); }
                    pass &= ValidateRequiredArg(product, nameof(product), RegexCampaignProductName);
                    pass &= ValidateRequiredArg(name, nameof(name), RegexCampaignName);
                    pass &= ValidateRequiredArg(variant, nameof(variant), RegexCampaignVariant);
                    pass &= ValidateOptionalArg(flow, nameof(flow), RegexFlow);
                    pass &= ValidateOptionalArg(screenPath, nameof(screenPath), RegexScreenPath);
                    pass &= ValidateRequiredArg(screenName, nameof(screenName), RegexScreenName);
                    pass &= ValidateOptionalArg(mode, nameof(mode), RegexMode);
                    pass &= ValidateRequiredArg(controlName, nameof(controlName), RegexControlName);
                    pass &= ValidateOptionalArg(globalContext, nameof(globalContext), RegexGlobalContext);
                    //------------------------------
                    // if no validation errors, send a tracking event
                    //------------------------------
                    if (pass)
                    {
                        string source = string.Empty;
                        if (!string.IsNullOrEmpty(flow)) source += "/" + flow + ".flow";
                        if (!string.IsNullOrEmpty(screenPath)) source += "/" + screenPath;
                        source += "/" + screenName;
                        if (!string.IsNullOrEmpty(mode)) source += "-" + mode;
                        source += "#" + controlName;
                        // Same source key and ad details as the clicked and closed methods.
                        EventingAd ad = new EventingAd(source, new AdEventDetails(ToInternal(adType), product, name, variant));
                        EventContext context = CreateContext(localContext, globalContext);
                        // Unlike clicked and closed, a display is built through EventingApp rather
                        // than EventingUser, since showing the ad is not a user action.
                        EventingEvent eventingEvent = EventingApp.Displayed(ad, context);
                        await AutoTracker.Instance.PostEventAsync(eventingEvent);
                    }
                }
                catch (Exception e)
                {
                    // Failures are reported, never rethrown, so the returned task does not fault.
                    ReportException(e);
                }
            }
        }
        /// <summary>
        /// Records a 'viewed' event for the specified ad.
        /// </summary>
        /// <param name="adType">The ad type.</param>
        /// <param name="product">The product name.</param>
        /// <param name="name">The campaign name.</param>
        /// <param name="variant">The campaign variant.</param>
        /// <param name="flow">The clinical flow containing the source control.</param>
        /// <param name="screenPath">The screen path containing the source control (relative to the 'flow').</param>
        /// <param name="screenName">The screen name containing the source control (relative to the 'flow' and 'screenPath').</param>
        /// <param name="mode">The screen mode containing the source control.</param>
        /// <param name="controlName">The name of the source control.</param>
        /// <param name="localContext">A set of name-value pairs providing additional details to be associated with the event.</param>
        /// <param name="globalContext">Additional details about the current context in the form of a string.</param>
        public async Task AdViewedAsync(AdType adType, string product, string name, string variant, string flow, string screenPath, string screenName, string mode, string controlName, IDictionary<string, string> localContext, string globalContext)
        {
            using (Log.TraceMethod($"adType: {adType}, product: {SafeEnquote(product)}, name: {SafeEnquote(name)}, variant: {SafeEnquote(variant)}, flow: {SafeEnquote(flow)}, screenPath: {SafeEnquote(screenPath)}, screenName: {SafeEnquote(screenName)}, mode: {SafeEnquote(mode)}, controlName: {SafeEnquote(controlName)}, localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
            {
                try
                {
                    bool pass = true;
                    //------------------------------
                    // validate args
                    //------------------------------
                    if (!Enum.IsDefined(typeof(AdType), adType)) { pass &= ReportValidationErr($"invalid adType arg: {adType}"); }
                    pass &= ValidateRequiredArg(product, nameof(product), RegexCampaignProductName);
                    pass &= ValidateRequiredArg(name, nameof(name), RegexCampaignName);
                    pass &= ValidateRequiredArg(variant, nameof(variant), RegexCampaignVariant);
                    pass &= ValidateOptionalArg(flow, nameof(flow), RegexFlow);
                    pass &= ValidateOptionalArg(screenPath, nameof(screenPath), RegexScreenPath);
                    pass &= ValidateRequiredArg(screenName, nameof(screenName), RegexScreenName);
                    pass &= ValidateOptionalArg(mode, nameof(mode), RegexMode);
                    pass &= ValidateRequiredArg(controlName, nameof(controlName), RegexControlName);
                    pass &= ValidateOptionalArg(globalContext, nameof(globalContext), RegexGlobalContext);
                    //------------------------------
                    // if no validation errors, send a tracking event
                    //------------------------------
                    if (pass)
                    {
                        string source = string.Empty;
                        if (!string.IsNullOrEmpty(flow)) source += "/" + flow + ".flow";
                        if (!string.IsNullOrEmpty(screenPath)) source += "/" + screenPath;
                        source += "/" + screenName;
                        if (!string.IsNullOrEmpty(mode)) source += "-" + mode;
                        source += "#" + controlName;
                        EventingAd ad = new EventingAd(source, new AdEventDetails(ToInternal(adType), product, name, variant));
                        EventContext context = CreateContext(localContext, globalContext);
                        EventingEvent eventingEvent = EventingUser.Viewed(ad, context);
                        await AutoTracker.Instance.PostEventAsync(eventingEvent);
                    }
                }
                catch (Exception e)
                {
                    // Failures are reported, never rethrown, so the returned task does not fault.
                    ReportException(e);
                }
            }
        }
        /// <summary>
        /// Records a 'clicked' event for the specified button.
        /// </summary>
        /// <param name="flow">The clinical flow containing the source control.</param>
        /// <param name="screenPath">The screen path containing the source control (relative to the 'flow').</param>
        /// <param name="screenName">The screen name containing the source control (relative to the 'flow' and 'screenPath').</param>
        /// <param name="mode">The screen mode containing the source control.</param>
        /// <param name="controlName">The name of the source control.</param>
        /// <param name="localContext">A set of name-value pairs providing additional details to be associated with the event.</param>
        /// <param name="globalContext">Additional details about the current context in the form of a string.</param>
        public async Task ButtonClickedAsync(string flow, string screenPath, string screenName, string mode, string controlName, IDictionary<string, string> localContext, string globalContext)
        {
            using (Log.TraceMethod($"flow: {SafeEnquote(flow)}, screenPath: {SafeEnquote(screenPath)}, screenName: {SafeEnquote(screenName)}, mode: {SafeEnquote(mode)}, controlName: {SafeEnquote(controlName)}, localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
            {
                try
                {
                    // Single & rather than && on purpose: every validator runs even after one
                    // fails, so all invalid arguments are reported together instead of only the
                    // first.
                    if (ValidateOptionalArg(flow, nameof(flow), RegexFlow) &
                        ValidateOptionalArg(screenPath, nameof(screenPath), RegexScreenPath) &
                        ValidateRequiredArg(screenName, nameof(screenName), RegexScreenName) &
                        ValidateOptionalArg(mode, nameof(mode), RegexMode) &
                        ValidateRequiredArg(controlName, nameof(controlName), RegexControlName) &
                        ValidateOptionalArg(globalContext, nameof(globalContext), RegexGlobalContext))
                    {
                        string source = string.Empty;
                        // Same source layout as the ad methods:
                        // "/flow.flow/screenPath/screenName-mode#controlName", leaving out empty
                        // optional parts. Changing the separators here changes the key that events
                        // are recorded under.
                        if (!string.IsNullOrEmpty(flow)) source += "/" + flow + ".flow";
                        if (!string.IsNullOrEmpty(screenPath)) source += "/" + screenPath;
                        source += "/" + screenName;
                        if (!string.IsNullOrEmpty(mode)) source += "-" + mode;
                        source += "#" + controlName;
                        EventingButton button = new EventingButton(source);
                        EventContext context = CreateContext(localContext, globalContext);
                        EventingEvent eventingEvent = EventingUser.Clicked(button, context);
                        await AutoTracker.Instance.PostEventAsync(eventingEvent);
                    }
                }
                catch (Exception e)
                {
                    // Failures are reported, never rethrown, so the returned task does not fault.
                    ReportException(e);
                }
            }
        }
    }
}
// ReSharper restore all
