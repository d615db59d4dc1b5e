/*
 * Flattens one audit query result and its already resolved user into a list row whose properties
 * all carry column and filter metadata. The constructor does the whole mapping: nullable strings
 * become empty strings, the action time becomes a UTC round-trip string, and the action is turned
 * into text.
 */
using GalmeRo.Common.Constants;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;
using System;
using System.Globalization;

namespace GalmeRo.Common.ViewModels.Lists
{
	[ColumnSettings(FilterElements.SearchTerm, true, false, false)]
	public class AuditListItem
	{
		[ColumnDefinition]
		public long Id { get; set; }

		[ColumnDefinition]
		[ColumnSettings(FilterElements.User, false, true, false)]
		public UserListItem User { get; set; }

		[ColumnDefinition]
		public string DomainUserName { get; set; }

		[ColumnDefinition]
		public string NameOfDomain { get; set; }

		[ColumnDefinition(Visible = true)]
		[ColumnSettings(FilterElements.Period, false, true, false)]
		public string ActionTime { get; set; }

		[ColumnDefinition]
		[ColumnSettings(FilterElements.LoggableAction, false, false, false)]
		public string Action { get; set; }

		[ColumnDefinition]
		[ColumnSettings(FilterElements.Sections, false, false, false)]
		public string Sections { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
		public string ChangedObject { get; set; }

		[ColumnDefinition]
		public string ChangedObjectName { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
		public string UserIpAddress { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
		public string Comment { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
		public string PropertyName { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
		public string OldValue { get; set; }

		[ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
		public string NewValue { get; set; }

		/// <summary>
		/// Needs a non-null auditItem, because every line dereferences it; user is stored exactly
		/// as given.
		/// </summary>
		public AuditListItem(AuditCustomQueryResultItem auditItem, UserListItem user)
		{
			Id = auditItem.Id;
			User = user;
			// The ?? "" fallbacks mean these columns hold an empty string rather than null when
			// the query returned no value.
			DomainUserName = auditItem.DomainUserName ?? "";
			NameOfDomain = auditItem.NameOfDomain ?? "";
			// SpecifyKind only relabels the value as UTC without shifting its clock time, so an
			// Unspecified time is taken as UTC. The "O" format then writes it with seven
			// fractional digits and a trailing Z.
			ActionTime = DateTime.SpecifyKind(auditItem.ActionTime, DateTimeKind.Utc)
				.ToString("O", CultureInfo.InvariantCulture);
			Action = auditItem.Action.ToString();
			Sections = auditItem.Section ?? "";
			ChangedObject = auditItem.ChangedObject ?? "";
			ChangedObjectName = auditItem.ChangedObjectName ?? "";
			// UserIpAddress is the one string copied without the ?? fallback, so a null from the
			// query stays null in the row.
			UserIpAddress = auditItem.UserIpAddress;
			Comment = auditItem.Comment ?? "";
			PropertyName = auditItem.PropertyName ?? "";
			OldValue = auditItem.OldValue ?? "";
			NewValue = auditItem.NewValue ?? "";
		}
	}
}
