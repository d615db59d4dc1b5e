/*
 * Positional record of an email's subject, body and recipient, with optional sender account
 * settings.
 */
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Models;

public record EmailMessage(string Subject, string Body, string EmailTo, MailAccountSettings? EmailFrom = null);
