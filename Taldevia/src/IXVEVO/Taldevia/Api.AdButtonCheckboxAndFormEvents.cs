/*
 * Turns ad, button, checkbox and generic form interactions into tracking events and posts each to
 * the shared AutoTracker instance. Every method follows the same sequence: open a trace scope that
 * logs the arguments, validate the arguments, build an eventing object and a context, ask an
 * eventing actor for the event, and await its posting. The ad, button and checkbox methods
 * identify the control by a path string built from flow, screenPath, screenName, mode and
 * controlName, while the form method passes its organisation and form fields directly. Failed
 * validation and thrown exceptions are both reported instead of propagated, so callers never see
 * an error from these methods.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Taldevia
{
	public partial class Api
	{
		#region Ads

		/// <summary>
		/// Opens the activity.
		/// </summary>
		/// <returns>The activity.</returns>
		/// <param name="adType">Ad type.</param>
		/// <param name="product">Product.</param>
		/// <param name="name">Name.</param>
		/// <param name="variant">Variant.</param>
		/// <param name="flow">Activity.</param>
		/// <param name="screenPath">Screen path.</param>
		/// <param name="screenName">Screen.</param>
		/// <param name="mode">Mode.</param>
		/// <param name="controlName">Element.</param>
		/// <param name="localContext">Local context.</param>
		/// <param name="globalContext">Global context.</param>
		public static async Task AdClosedAsync(
			AdType adType, string product, string name, string variant,
			string flow, string screenPath, string screenName, string mode, string controlName,
			IDictionary<string, string> localContext, string globalContext)
		{
			// The trace scope encloses the whole try/catch, so it is disposed only after posting
			// or exception reporting has finished. SafeSize logs just the size of localContext
			// rather than its entries.
			using (Api.Log.TraceMethod(string.Format(
				"adType: {0}, product: {1}, name: {2}, variant: {3}, flow: {4}, screenPath: {5}, screenName: {6}, mode: {7}, controlName: {8}, localContext: {9}, globalContext: {10}",
				adType, SafeEnquote(product), SafeEnquote(name), SafeEnquote(variant),
				SafeEnquote(flow), SafeEnquote(screenPath), SafeEnquote(screenName), SafeEnquote(mode), SafeEnquote(controlName), SafeSize(localContext), SafeEnquote(globalContext))))
				try
			{
				// Validation uses the non-short-circuiting &= on bools, so every check runs and
				// every invalid argument is reported even after an earlier one has failed. The
				// event is skipped only after all checks have run.
				var ok = true;
				// Catches values cast from integers that match no declared AdType member, such as
				// (AdType)99, before ToInternal has to convert them.
				if (!Enum.IsDefined(typeof(AdType), adType))
					ok &= ReportValidationErr(
						string.Format("invalid adType arg: {0}", adType));
				// The product, name and variant campaign fields, screenName and controlName are
				// required. Flow, screenPath, mode and globalContext are optional and only checked
				// against their patterns. localContext is not validated here.
				ok &= ValidateRequiredArg(product, "product", RegexCampaignProductName);
				ok &= ValidateRequiredArg(name, "name", RegexCampaignName);
				ok &= ValidateRequiredArg(variant, "variant", RegexCampaignVariant);
				ok &= ValidateOptionalArg(flow, "flow", RegexFlow);
				ok &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath);
				ok &= ValidateRequiredArg(screenName, "screenName", RegexScreenName);
				ok &= ValidateOptionalArg(mode, "mode", RegexMode);
				ok &= ValidateRequiredArg(controlName, "controlName", RegexControlName);
				ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
				// An invalid call returns without posting anything, and the returned task
				// completes normally.
				if (!ok)
					return;

				// Compose event
				var friendlyPath = string.Empty;
				// Optional path segments are appended only when they are non-empty. Worked
				// example: flow "signup", screenPath "account/settings", screenName "Profile",
				// mode "edit" and controlName "Save" give
				// "/signup.flow/account/settings/Profile-edit#Save". With only the required
				// fields, the result is "/Profile#Save".
				if (!string.IsNullOrEmpty(flow))
					friendlyPath += string.Format("/{0}.flow", flow);
				if (!string.IsNullOrEmpty(screenPath))
					friendlyPath += string.Format("/{0}", screenPath);
				// screenName is always present because validation has already required it. The
				// mode suffix attaches with "-" directly to the screen name rather than as a new
				// segment.
				friendlyPath += string.Format("/{0}", screenName);
				if (!string.IsNullOrEmpty(mode))
					friendlyPath += string.Format("-{0}", mode);
				// The control name is always the final part of the path, after "#".
				friendlyPath += string.Format("#{0}", controlName);
				// The ad event carries both the path and the campaign details, with the public
				// AdType mapped to its internal counterpart by ToInternal.
				var thiscontrol = new global::Taldevia.PCL.Eventing.EventingObjects.EventingAd(
										friendlyPath,
										new global::Taldevia.PCL.Eventing.AdEventDetails(ToInternal(adType), product, name, variant)
										);
				// CreateContext merges the caller's local dictionary and global context string
				// into the context attached to the event.
				var context = CreateContext(localContext, globalContext);
				// A close is attributed to the user actor, whereas the display event below is
				// attributed to the app actor.
				var eventResult = global::Taldevia.PCL.Eventing.EventingActors.EventingUser.Closed(thiscontrol, context);

				// Post synchronous
				await global::Taldevia.PCL.Tracking.AutoTracker.Instance.PostEventAsync(eventResult);
			}
			catch (Exception ex)
			{
				// Any exception from validation, composition or posting is handed to
				// ReportException and swallowed, so the awaited task never faults.
				ReportException(ex);
			}
		}

		/// <summary>
		/// Tracks the ad activity
		/// </summary>
		/// <returns>The activity.</returns>
		/// <param name="adType">Ad type.</param>
		/// <param name="product">Product.</param>
		/// <param name="name">Name.</param>
		/// <param name="variant">Variant.</param>
		/// <param name="flow">Activity.</param>
		/// <param name="screenPath">Screen path.</param>
		/// <param name="screenName">Screen.</param>
		/// <param name="mode">Mode.</param>
		/// <param name="controlName">Element.</param>
		/// <param name="localContext">Local context.</param>
		/// <param name="globalContext">Global context.</param>
		public async Task AdDisplayedAsync(
			AdType adType, string product, string name, string variant,
			string flow, string screenPath, string screenName, string mode, string controlName,
			IDictionary<string, string> localContext, string globalContext)
		{
			// Same trace layout as AdClosedAsync, so log lines for both ad events read alike.
			using (Api.Log.TraceMethod(string.Format(
				"adType: {0}, product: {1}, name: {2}, variant: {3}, flow: {4}, screenPath: {5}, screenName: {6}, mode: {7}, controlName: {8}, localContext: {9}, globalContext: {10}",
				adType, SafeEnquote(product), SafeEnquote(name), SafeEnquote(variant),
				SafeEnquote(flow), SafeEnquote(screenPath), SafeEnquote(screenName), SafeEnquote(mode), SafeEnquote(controlName), SafeSize(localContext), SafeEnquote(globalContext))))
				try
			{
				var ok = true;
				// Validation rules are identical to AdClosedAsync, so a call that one accepts is
				// accepted by the other.
				if (!Enum.IsDefined(typeof(AdType), adType))
					ok &= ReportValidationErr(
						string.Format("invalid adType arg: {0}", adType));
				ok &= ValidateRequiredArg(product, "product", RegexCampaignProductName);
				ok &= ValidateRequiredArg(name, "name", RegexCampaignName);
				ok &= ValidateRequiredArg(variant, "variant", RegexCampaignVariant);
				ok &= ValidateOptionalArg(flow, "flow", RegexFlow);
				ok &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath);
				ok &= ValidateRequiredArg(screenName, "screenName", RegexScreenName);
				ok &= ValidateOptionalArg(mode, "mode", RegexMode);
				ok &= ValidateRequiredArg(controlName, "controlName", RegexControlName);
				ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
				if (!ok)
					return;

				// Compose event
				var friendlyPath = string.Empty;
				// Builds the same path format as the ad close event, so a displayed ad and its
				// later close share one path.
				if (!string.IsNullOrEmpty(flow))
					friendlyPath += string.Format("/{0}.flow", flow);
				if (!string.IsNullOrEmpty(screenPath))
					friendlyPath += string.Format("/{0}", screenPath);
				friendlyPath += string.Format("/{0}", screenName);
				if (!string.IsNullOrEmpty(mode))
					friendlyPath += string.Format("-{0}", mode);
				friendlyPath += string.Format("#{0}", controlName);
				var thiscontrol = new global::Taldevia.PCL.Eventing.EventingObjects.EventingAd(
										friendlyPath,
										new global::Taldevia.PCL.Eventing.AdEventDetails(ToInternal(adType), product, name, variant)
										);
				var context = CreateContext(localContext, globalContext);
				// A display is attributed to the app actor rather than the user, unlike the close,
				// click and checkbox events.
				var eventResult = global::Taldevia.PCL.Eventing.EventingActors.EventingApp.Displayed(thiscontrol, context);

				// Post synchronous
				await global::Taldevia.PCL.Tracking.AutoTracker.Instance.PostEventAsync(eventResult);
			}
			catch (Exception ex)
			{
				ReportException(ex);
			}
		}

		#endregion Ads

		#region Buttons

		/// <summary>
		/// Buttons the click.
		/// </summary>
		/// <returns>The click.</returns>
		/// <param name="flow">Activity.</param>
		/// <param name="screenPath">Screen path.</param>
		/// <param name="screenName">Screen.</param>
		/// <param name="mode">Mode.</param>
		/// <param name="controlName">Element.</param>
		/// <param name="localContext">Local context.</param>
		/// <param name="globalContext">Global context.</param>
		public async Task ButtonClickedAsync(
			string flow, string screenPath, string screenName, string mode, string controlName,
			IDictionary<string, string> localContext, string globalContext)
		{
			// Buttons have no campaign fields, so only the location arguments and the contexts are
			// traced.
			using (Api.Log.TraceMethod(string.Format(
				"flow: {0}, screenPath: {1}, screenName: {2}, mode: {3}, controlName: {4}, localContext: {5}, globalContext: {6}",
				SafeEnquote(flow), SafeEnquote(screenPath), SafeEnquote(screenName), SafeEnquote(mode), SafeEnquote(controlName), SafeSize(localContext), SafeEnquote(globalContext))))
				try
			{
				// Same location rules as the ad methods: screenName and controlName are required,
				// and the other location fields are optional.
				var ok = true;
				ok &= ValidateOptionalArg(flow, "flow", RegexFlow);
				ok &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath);
				ok &= ValidateRequiredArg(screenName, "screenName", RegexScreenName);
				ok &= ValidateOptionalArg(mode, "mode", RegexMode);
				ok &= ValidateRequiredArg(controlName, "controlName", RegexControlName);
				ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
				if (!ok)
					return;

				// Compose event
				var friendlyPath = string.Empty;
				// Path composition matches the ad methods exactly, so button and ad events on one
				// screen share the same prefix.
				if (!string.IsNullOrEmpty(flow))
					friendlyPath += string.Format("/{0}.flow", flow);
				if (!string.IsNullOrEmpty(screenPath))
					friendlyPath += string.Format("/{0}", screenPath);
				friendlyPath += string.Format("/{0}", screenName);
				if (!string.IsNullOrEmpty(mode))
					friendlyPath += string.Format("-{0}", mode);
				friendlyPath += string.Format("#{0}", controlName);
				// Only the path identifies the button; the second constructor argument is passed
				// as null.
				var thiscontrol = new global::Taldevia.PCL.Eventing.EventingObjects.EventingButton(
										friendlyPath, null
										);
				var context = CreateContext(localContext, globalContext);
				// The click is attributed to the user actor.
				var eventResult = global::Taldevia.PCL.Eventing.EventingActors.EventingUser.Clicked(thiscontrol, context);

				// Post synchronous
				await global::Taldevia.PCL.Tracking.AutoTracker.Instance.PostEventAsync(eventResult);
			}
			catch (Exception ex)
			{
				ReportException(ex);
			}
		}

		#endregion Buttons
		#region Checkboxes

		/// <summary>
		/// Checkboxes the change
		/// </summary>
		/// <returns>The change.</returns>
		/// <param name="isChecked">If set to <c>true</c> is checked.</param>
		/// <param name="flow">Activity.</param>
		/// <param name="screenPath">Screen path.</param>
		/// <param name="screenName">Screen.</param>
		/// <param name="mode">Mode.</param>
		/// <param name="controlName">Element.</param>
		/// <param name="localContext">Local context.</param>
		/// <param name="globalContext">Global context.</param>
		public async Task CheckboxChangedAsync(
			bool isChecked, string flow, string screenPath, string screenName, string mode, string controlName,
			IDictionary<string, string> localContext, string globalContext)
		{
			// isChecked is logged as a raw bool, not quoted, because it cannot be null.
			using (Api.Log.TraceMethod(string.Format(
				"isChecked: {0}, flow: {1}, screenPath: {2}, screenName: {3}, mode: {4}, controlName: {5}, localContext: {6}, globalContext: {7}",
				isChecked, SafeEnquote(flow), SafeEnquote(screenPath), SafeEnquote(screenName), SafeEnquote(mode), SafeEnquote(controlName), SafeSize(localContext), SafeEnquote(globalContext))))
				try
			{
				var ok = true;
				ok &= ValidateOptionalArg(flow, "flow", RegexFlow);
				ok &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath);
				ok &= ValidateRequiredArg(screenName, "screenName", RegexScreenName);
				ok &= ValidateOptionalArg(mode, "mode", RegexMode);
				ok &= ValidateRequiredArg(controlName, "controlName", RegexControlName);
				ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
				if (!ok)
					return;

				// Compose event
				var friendlyPath = string.Empty;
				if (!string.IsNullOrEmpty(flow))
					friendlyPath += string.Format("/{0}.flow", flow);
				if (!string.IsNullOrEmpty(screenPath))
					friendlyPath += string.Format("/{0}", screenPath);
				friendlyPath += string.Format("/{0}", screenName);
				if (!string.IsNullOrEmpty(mode))
					friendlyPath += string.Format("-{0}", mode);
				friendlyPath += string.Format("#{0}", controlName);
				var thiscontrol = new global::Taldevia.PCL.Eventing.EventingObjects.EventingCheckbox(
										friendlyPath, null
										);
				var context = CreateContext(localContext, globalContext);
				// The new checkbox state chooses the event kind: true produces a Checked event and
				// false an Unchecked event, both on the same path.
				var eventResult = isChecked
					? global::Taldevia.PCL.Eventing.EventingActors.EventingUser.Checked(thiscontrol, context)
					: global::Taldevia.PCL.Eventing.EventingActors.EventingUser.Unchecked(thiscontrol, context);

				// Post synchronous
				await global::Taldevia.PCL.Tracking.AutoTracker.Instance.PostEventAsync(eventResult);
			}
			catch (Exception ex)
			{
				ReportException(ex);
			}
		}

		#endregion Checkboxes

		#region GenericForm

		/// <summary>
		/// Track a generic form.
		/// </summary>
		/// <returns>The document.</returns>
		/// <param name="orgName">Owning organisation human-readable name.</param>
		/// <param name="codeName">Owning organisation code name (or ID).</param>
		/// <param name="formName">Form name.</param>
		/// <param name="version">Document version</param>
		/// <param name="details">Additional details.</param>
		/// <param name="localContext">Local context.</param>
		/// <param name="globalContext">Global context.</param>
		public async Task RecordGenericFormAsync(string orgName, string codeName, string formName, string version, IDictionary<string, string> details, IDictionary<string, string> localContext, string globalContext)
		{
			// Unlike the other methods, the form fields and the details dictionary are formatted
			// directly, without SafeEnquote or SafeSize.
			using (Api.Log.TraceMethod(string.Format("orgName: {0}, codeName: {1}, formName: {2}, version: {3}, details {4}, localContext: {5}, globalContext: {6}",
				orgName, codeName, formName, version, details, SafeSize(localContext), SafeEnquote(globalContext))))
				try
			{
				// No flow or screen path is involved; the form is identified by organisation, code
				// name, form name and optional version.
				var ok = true;
				// orgName and codeName are matched against the same organisation pattern.
				ok &= ValidateRequiredArg(orgName, "orgName", RegexGenericOrganizationId);
				ok &= ValidateRequiredArg(codeName, "codeName", RegexGenericOrganizationId);
				ok &= ValidateRequiredArg(formName, "formName", RegexGenericFormName);
				ok &= ValidateOptionalArg(version, "version", RegexGenericFormVersion);
				// A null or empty details dictionary skips this loop and is still passed on to
				// GenericForm unchanged.
				if (details != null && details.Count > 0)
				{
					foreach (var detail in details)
					{
						// Each detail whose key is null, empty or whitespace is reported
						// separately, with its value in the message. Detail values themselves are
						// not checked.
						if (string.IsNullOrWhiteSpace(detail.Key))
							ok &= ReportValidationErr(
								string.Format("detail with missing name; value: '{0}'", detail.Value));
					}
				}
				// globalContext is checked last, but because &= does not short-circuit, a bad
				// detail key does not prevent it from being checked and reported.
				ok &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
				if (!ok)
					return;

				// Compose event
				var thisform = new global::Taldevia.PCL.Eventing.GenericForm(orgName, codeName, formName, version, details);
				var context = CreateContext(localContext, globalContext);
				// A form record is attributed to the app actor.
				var eventResult = global::Taldevia.PCL.Eventing.EventingActors.EventingApp.Recorded(thisform, context);

				// Post asynchronous
				await global::Taldevia.PCL.Tracking.AutoTracker.Instance.PostEventAsync(eventResult);
			}
			catch (Exception ex)
			{
				// As in the other methods, failures are reported and swallowed, so callers cannot
				// tell a posted form from a rejected or failed one.
				ReportException(ex);
			}
		}

		#endregion
	}
}
