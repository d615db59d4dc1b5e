/*
 * Contract for sending a prompt with named parameters to the AI server.
 */
using GalmeRo.IDP.Core.SerializationTypes;

namespace GalmeRo.Infrastructure.AI;

public interface IGptService
{
    public Task<IdpAiResponse> GetChatRequestAsync(string text, Dictionary<string, string> parameters);
}
