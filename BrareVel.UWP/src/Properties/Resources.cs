/*
 * Gives strongly typed static access to localized strings stored in the app's resource map. Each
 * property getter passes its own name to GetResourceString, which prefixes it with the
 * BrareVel.UWP/Resources/ path and looks it up in the current ResourceManager's main map. All
 * lookups share a single ResourceContext that is held lazily and created on the first lookup, not
 * when the class loads. No string is cached: every property read performs a fresh lookup. The
 * getters return the stored text as is, and nothing here fills in any arguments.
 */
using System;
using System.Runtime.CompilerServices;
using Windows.ApplicationModel.Resources.Core;

namespace BrareVel.UWP.Properties
{
	/// <summary>
	/// Programmatic access to application resource strings.
	/// </summary>
	/// <remarks>
	/// This is a clone of the class compiled by Visual Studio,
	/// changed to reference the specific resource catalog implementation that only
	/// exists in the Windows app model.
	/// </remarks>
	internal class Resources
    {
		/// <summary>
		/// Shared by every lookup; the view-independent context lets strings be resolved without a
		/// UI thread or window. With Lazy's default mode, concurrent first reads build only one
		/// context.
		/// </summary>
		private static readonly Lazy<ResourceContext> Context;

		/// <summary>
		/// Only wraps the factory; ResourceContext.GetForViewIndependentUse runs on the first
		/// Context.Value read, inside GetResourceString.
		/// </summary>
		static Resources()
		{
			Context = new Lazy<ResourceContext>(() => ResourceContext.GetForViewIndependentUse());
		}

		/// <summary>
		/// Has no effect, since every member is static and an instance carries no state.
		/// </summary>
		internal Resources()
        {
        }

		/// <summary>
		/// Each key string matches its property name exactly, so renaming a property means renaming
		/// the resource key too, or the lookup fails.
		/// </summary>
		internal static string Arg1IsLessThanTheMinimumValueOfArg2
		{
			get { return GetResourceString("Arg1IsLessThanTheMinimumValueOfArg2"); }
		}

		internal static string Arg1IsNotRootPath
		{
			get { return GetResourceString("Arg1IsNotRootPath"); }
		}

		internal static string Arg1IsNotSupportedScheme
		{
			get { return GetResourceString("Arg1IsNotSupportedScheme"); }
		}

		internal static string Arg1IsNotValidEncodingScheme
		{
			get { return GetResourceString("Arg1IsNotValidEncodingScheme"); }
		}

		internal static string Arg1IsNotValidKey
		{
			get { return GetResourceString("Arg1IsNotValidKey"); }
		}

		internal static string Arg1IsNotValidValue
		{
			get { return GetResourceString("Arg1IsNotValidValue"); }
		}

		internal static string Arg1IsOutsideValidRangeOfArg2ToArg3
		{
			get { return GetResourceString("Arg1IsOutsideValidRangeOfArg2ToArg3"); }
		}

		internal static string Arg1IsRelativeUri
		{
			get { return GetResourceString("Arg1IsRelativeUri"); }
		}

		internal static string ArgumentCannotBeGreaterThanBaseline
		{
			get { return GetResourceString("ArgumentCannotBeGreaterThanBaseline"); }
		}

		internal static string ArgumentCannotBeNegative
		{
			get { return GetResourceString("ArgumentCannotBeNegative"); }
		}

		internal static string ArgumentIsNullEmptyOrWhiteSpace
		{
			get { return GetResourceString("ArgumentIsNullEmptyOrWhiteSpace"); }
		}

		/// <summary>
		/// Like every getter, this reads the resource map again on each access, so the returned
		/// text follows the current context's language.
		/// </summary>
		internal static string AuthTokenInvalidOrNoAccess
		{
			get { return GetResourceString("AuthTokenInvalidOrNoAccess"); }
		}

		internal static string CannotCompressUnencodedString
		{
			get { return GetResourceString("CannotCompressUnencodedString"); }
		}

		internal static string ContainsOneOrMoreDuplicateKeysArg1
		{
			get { return GetResourceString("ContainsOneOrMoreDuplicateKeysArg1"); }
		}

		internal static string DefaultRetryStrategyMappingNotFound
		{
			get { return GetResourceString("DefaultRetryStrategyMappingNotFound"); }
		}

		internal static string DefaultRetryStrategyNotFound
		{
			get { return GetResourceString("DefaultRetryStrategyNotFound"); }
		}

		internal static string EmptyCollectionIsNotAllowed
		{
			get { return GetResourceString("EmptyCollectionIsNotAllowed"); }
		}

		internal static string EmptyStringIsNotAllowed
		{
			get { return GetResourceString("EmptyStringIsNotAllowed"); }
		}

		internal static string ExceptionRetryManagerAlreadySet
		{
			get { return GetResourceString("ExceptionRetryManagerAlreadySet"); }
		}

		internal static string ExceptionRetryManagerNotSet
		{
			get { return GetResourceString("ExceptionRetryManagerNotSet"); }
		}

		internal static string ExhaustedRetriesAttemptsArg1
		{
			get { return GetResourceString("ExhaustedRetriesAttemptsArg1"); }
		}

		internal static string InternalErrorUnrecognizedValueArg1
		{
			get { return GetResourceString("InternalErrorUnrecognizedValueArg1"); }
		}

		internal static string ListMustContainAtLeastOneDictionary
		{
			get { return GetResourceString("ListMustContainAtLeastOneDictionary"); }
		}

		internal static string MaximumNoOfMessagesExceeded
		{
			get { return GetResourceString("MaximumNoOfMessagesExceeded"); }
		}

		internal static string MessagesMustNotBeNullEmptyOrWhiteSpace
		{
			get { return GetResourceString("MessagesMustNotBeNullEmptyOrWhiteSpace"); }
		}

		internal static string NoProjectWithIdArg1Found
		{
			get { return GetResourceString("NoProjectWithIdArg1Found"); }
		}

		internal static string NoQueueWithNameArg1Found
		{
			get { return GetResourceString("NoQueueWithNameArg1Found"); }
		}

		/// <summary>
		/// The key here is the literal word Null, so the full key becomes
		/// BrareVel.UWP/Resources/Null.
		/// </summary>
		internal static string Null
		{
			get { return GetResourceString("Null"); }
		}

		internal static string OneOrMoreElementsIsNull
		{
			get { return GetResourceString("OneOrMoreElementsIsNull"); }
		}

		internal static string OneOrMoreElementsIsNullEmptyOrWhiteSpace
		{
			get { return GetResourceString("OneOrMoreElementsIsNullEmptyOrWhiteSpace"); }
		}

		internal static string PreviouslyBoundTopicArg1CannotBeChangedToFormatArg2
		{
			get { return GetResourceString("PreviouslyBoundTopicArg1CannotBeChangedToFormatArg2"); }
		}

		internal static string ProductNameTokenIsBlank
		{
			get { return GetResourceString("ProductNameTokenIsBlank"); }
		}

		internal static string ProjectArg1AlreadyExists
		{
			get { return GetResourceString("ProjectArg1AlreadyExists"); }
		}

		/// <summary>
		/// This key and ProjectIdIsEmptyOrWhiteSpace are separate entries, and each must exist in
		/// the resource file on its own.
		/// </summary>
		internal static string ProjectIdEmptyOrWhiteSpace
		{
			get { return GetResourceString("ProjectIdEmptyOrWhiteSpace"); }
		}

		internal static string ProjectIdIsEmptyOrWhiteSpace
		{
			get { return GetResourceString("ProjectIdIsEmptyOrWhiteSpace"); }
		}

		internal static string ProjectNameArg1IsEmptyTooLongOrInvalid
		{
			get { return GetResourceString("ProjectNameArg1IsEmptyTooLongOrInvalid"); }
		}

		internal static string QueueNamedArg1AlreadyExists
		{
			get { return GetResourceString("QueueNamedArg1AlreadyExists"); }
		}

		/// <summary>
		/// This key and QueueNameIsEmptyOrWhiteSpace are separate entries, each looked up
		/// independently.
		/// </summary>
		internal static string QueueNameEmptyOrWhiteSpace
		{
			get { return GetResourceString("QueueNameEmptyOrWhiteSpace"); }
		}

		internal static string QueueNameIsEmptyOrWhiteSpace
		{
			get { return GetResourceString("QueueNameIsEmptyOrWhiteSpace"); }
		}

		internal static string QueueNameRejectedByServer
		{
			get { return GetResourceString("QueueNameRejectedByServer"); }
		}

		internal static string RetryLimitExceeded
		{
			get { return GetResourceString("RetryLimitExceeded"); }
		}

		internal static string RetryStrategyNotFound
		{
			get { return GetResourceString("RetryStrategyNotFound"); }
		}

		internal static string StampEventRequiresNonNullSubsession
		{
			get { return GetResourceString("StampEventRequiresNonNullSubsession"); }
		}

		internal static string StartAndEndAreIdentical
		{
			get { return GetResourceString("StartAndEndAreIdentical"); }
		}

		internal static string StringCannotBeEmpty
		{
			get { return GetResourceString("StringCannotBeEmpty"); }
		}

		internal static string TaskCannotBeNull
		{
			get { return GetResourceString("TaskCannotBeNull"); }
		}

		internal static string TaskMustBeScheduled
		{
			get { return GetResourceString("TaskMustBeScheduled"); }
		}

		internal static string UnbalancedParensInComment
		{
			get { return GetResourceString("UnbalancedParensInComment"); }
		}

		internal static string UnrecognizedFormatOrInvalidChars
		{
			get { return GetResourceString("UnrecognizedFormatOrInvalidChars"); }
		}

		/// <summary>
		/// The last getter follows the same pattern, and any new string needs both a property here
		/// and a matching resource entry.
		/// </summary>
		internal static string UnrecognizedValueArg1ForTypeArg2
		{
			get { return GetResourceString("UnrecognizedValueArg1ForTypeArg2"); }
		}

		/// <summary>
		/// Every getter passes its name explicitly, so CallerMemberName only matters when the
		/// argument is left out; a getter that omitted it would still pass its own property name.
		/// The first call here forces Context.Value, which creates the shared context.
		/// </summary>
		private static string GetResourceString([CallerMemberName] string resourceName = null)
		{
			// Keys are prefixed with the BrareVel.UWP/Resources/ path, e.g. "Null" becomes
			// "BrareVel.UWP/Resources/Null"; a missing key makes GetValue fail rather than return
			// empty.
			return ResourceManager.Current.MainResourceMap.GetValue("BrareVel.UWP/Resources/" + resourceName, Context.Value).ValueAsString;
		}
    }
}
