/*
 * Builds a Microsoft Graph client from a client-secret credential, returning the instance held in
 * _graphServiceClient instead whenever that field is set.
 */
using Azure.Identity;
using Microsoft.Graph;
using GalmeRo.Common.Services.Abstractions;

namespace GalmeRo.BusinessLogic.Services;

public class GraphServiceClientFactory : IGraphServiceClientFactory
{
    private readonly GraphServiceClient? _graphServiceClient;

    public GraphServiceClient GetGraphServiceClient(ClientSecretCredential clientSecretCredential)
    {
        if (_graphServiceClient != null)
        {
            return _graphServiceClient;
        }
        return new GraphServiceClient(clientSecretCredential);
    }
}
