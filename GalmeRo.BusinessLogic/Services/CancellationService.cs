/*
 * Keeps a CancellationTokenSource for each string key, so one caller can hand out a token with
 * AddToken and another can cancel it later with CancelToken and the same key.
 */
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.Common.Exceptions;
using System.Collections.Generic;
using System.Threading;

namespace GalmeRo.BusinessLogic.Services;
public class CancellationService : ICancellationService
{

    /// <summary>
    /// A plain Dictionary shared by the whole process, so every access takes a lock on it.
    /// </summary>
    private readonly Dictionary<string, CancellationTokenSource> _tokensSources;
    private readonly ILogger<ICancellationService> _logger;
    public CancellationService(ILogger<ICancellationService> logger) 
    {
        _logger = logger;
        _tokensSources = new Dictionary<string, CancellationTokenSource>();
    }

    public CancellationToken AddToken(string key)
    {
        lock (_tokensSources)
        {
            // A key can be registered only once while it is live; a second AddToken for it throws.
            if (_tokensSources.ContainsKey(key))
                throw new BusinessLogicException("Cancellation key already exists");

            var tokenSource = new CancellationTokenSource();
            var token = tokenSource.Token;

            _tokensSources.Add(key, tokenSource);

            return token;
        }
    }

    public void CancelToken(string key)
    {
        lock (_tokensSources)
        {
            // An unknown or already cancelled key is only logged, not thrown.
            if (!_tokensSources.TryGetValue(key, out CancellationTokenSource? tokenSource))
            {
                _logger.LogError("Cancellation key doesn't exists");
                return;
            }

            // Cancel runs before Dispose and removal, so tokens already handed out see the
            // cancellation, and the key can be added again afterwards.
            tokenSource.Cancel();
            tokenSource.Dispose();
            _tokensSources.Remove(key);
        }
    }
}
