/*
 * Turns a Report into a Zendesk request. SendReport builds one AnonymousApiClient and appends
 * version, license and serial lines to the comment. It uploads the log and project files as
 * attachments when their paths are given, fills the numeric custom fields, and posts the request
 * through AnonymousRequestResource. It returns the new ticket's id as text, or "NONE" when
 * creation throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading.Tasks;
using ZendeskApi.Client;
using ZendeskApi.Client.Models;
using Reporter.AnonymousApi;
using Microsoft.Extensions.Logging;
using System.IO;
using System.Runtime.InteropServices.JavaScript;
using ZendeskApi.Client.Resources;

namespace Reporter;
/// <summary>
/// A plain value type filled by the caller; SendReport only reads its properties.
/// </summary>
public struct Report
{
    public string Name { get; set; }
    public string Email { get; set; }
    public string Version { get; set; }

    public string MachineSN { get; set; }

    public string Body { get; set; }

    public string LogFile { get; set; }

    public string ProjectFile { get; set; }

    public string LicenseId { get; set; }
    public string Edition { get; set; }

    public string EditionFlag { get; set; }

    public string EditionPackage { get; set; }

    public bool HasPremium { get; set; }
}

public struct EmailAddress
{
    public string Address { get; set; }
}

[ExcludeFromCodeCoverage]
public static class ReportSender
{
    public static async Task<string> SendReport(Report report, ILogger logger)
    {
        logger.LogDebug("Creating Zendesk API client");
        AnonymousApiClient httpClient = new(logger);

        // The same Via, with the email channel and the reporter's address as sender, is set on
        // both the comment and the request.
        Via reportInfo = new()
        {
            Channel = "email",
            Source = new()
            {
                From = new EmailAddress { Address = report.Email }
            }
        };

        TicketComment comment = new()
        {
            Body = report.Body,
            Via = reportInfo
        };

        comment.Body += $"\nAura Version: {report.Version}";
        comment.Body += $"\nAura License Id: {report.LicenseId}";
        comment.Body += $"\nMachine Serial No: {report.MachineSN}";

        logger.LogDebug("Uploading attachments");
        // Upload attachment, if needed.
        if (!string.IsNullOrEmpty(report.LogFile))
        {
            // The log file is uploaded only when its path is non-empty and the file exists. The
            // project file below is checked for an empty path alone.
            if (File.Exists(report.LogFile))
            {
                string attachmentToken = await httpClient.UploadAttachment(report.LogFile, logger);
                // A null or empty token means the upload threw and was logged, so no attachment
                // line or reference is added.
                if (!string.IsNullOrEmpty(attachmentToken))
                {
                    // Add body to tell users there is an attachment.
                    comment.Body += $"Aura crash log file: {report.LogFile}\n";
                    comment.AddAttachmentToComment(attachmentToken);
                }
            }
        }

        if (!string.IsNullOrEmpty(report.ProjectFile))
        {
            string attachmentToken = await httpClient.UploadAttachment(report.ProjectFile, logger);
            if (!string.IsNullOrEmpty(attachmentToken))
            {


                // Add body to tell users there is an attachment.
                comment.Body += $"Aura project file: {report.ProjectFile}\n";
                comment.AddAttachmentToComment(attachmentToken);
            }
        }

        // The keys are field ids on the Zendesk side. The last field gets the literal string
        // "true", and the fourth joins four edition values into one line.
        CustomFields fields = new()
        {
            [10636264591503] = report.Version,
            [10223605868687] = report.MachineSN,
            [10637083020175] = report.LicenseId,
            [10637090744335] = $"Edition: {report.Edition} Flag: {report.EditionFlag} Package: {report.EditionPackage} HasPremium: {report.HasPremium}",
            [10223667401871] = "true"
        };

        // The requester name falls back to the email only when Name is null, not when it is empty.
        // The subject adds the short local date and the email.
        AnonymousRequest requestBody = new()
        {
            Requester = new Requester(report.Name ?? report.Email, report.Email),
            Subject = "Cyrinia Report " + DateTime.Now.ToShortDateString()+" - "+report.Email,
            Description = report.Body,
            Comment = comment,
            CustomFields = fields,
            Via = reportInfo
        };

        logger.LogDebug("Creating report");
        try
        {
            AnonymousRequestResource resource = new(httpClient, logger);
            Request ticketResponse = await resource.CreateAsync(requestBody);
            // Returns the id as text. Any exception while posting is logged and leads to the
            // "NONE" below.
            return $"{ticketResponse.Id}";
        }
        catch (Exception e)
        {
            logger.LogException(e);
        }
        
        return "NONE";
    }
}
