/*
 * Builds a Microsoft Graph client from an Azure client-secret credential.
 */
using Azure.Identity;
using Microsoft.Graph;

namespace GalmeRo.Common.Services.Abstractions;

public interface IGraphServiceClientFactory
{
    GraphServiceClient GetGraphServiceClient(ClientSecretCredential clientSecretCredential);
}
