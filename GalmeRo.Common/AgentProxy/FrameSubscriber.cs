using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace GalmeRo.Common.AgentProxy;

/// <summary>
/// Подписчик на кадры видеопотока с поддержкой adaptive queue size.
/// </summary>
public class FrameSubscriber : IDisposable
{
    /// <summary>
    /// The queue and the semaphore count move together: every enqueue releases once and every
    /// dequeue consumes once.
    /// </summary>
    private readonly ConcurrentQueue<byte[]> _frameQueue = new();
    private readonly SemaphoreSlim _frameSemaphore = new(0);
    private readonly CancellationTokenSource _disposeCts = new();
    private readonly int _initialMaxQueueSize;
    private readonly Func<int>? _adaptiveQueueSizeFunc;
    /// <summary>
    /// Kept separately because ConcurrentQueue.Count is costly; it is updated with Interlocked next
    /// to each queue operation.
    /// </summary>
    private int _currentQueueSize;
    
    public Guid Id { get; } = Guid.NewGuid();
    private bool _disposed;

    /// <summary>
    /// Создает подписчика с динамическим размером очереди.
    /// </summary>
    /// <param name="maxQueueSize">Начальный размер очереди (используется если adaptiveQueueSizeFunc = null)</param>
    /// <param name="adaptiveQueueSizeFunc">Функция для получения текущего adaptive размера очереди</param>
    public FrameSubscriber(int maxQueueSize = 10, Func<int>? adaptiveQueueSizeFunc = null)
    {
        _initialMaxQueueSize = maxQueueSize;
        _adaptiveQueueSizeFunc = adaptiveQueueSizeFunc;
        _currentQueueSize = 0;
    }

    /// <summary>
    /// Добавляет кадр в очередь с учетом adaptive queue size.
    /// </summary>
    public void EnqueueFrame(byte[] frame)
    {
        if (_disposed) return;
        
        // Get current adaptive limit
        var currentMaxSize = _adaptiveQueueSizeFunc?.Invoke() ?? _initialMaxQueueSize;
        
        // Если очередь переполнена адаптивно - удаляем старые кадры
        while (_currentQueueSize >= currentMaxSize)
        {
            // Wait(0) takes the permit of the frame to drop without blocking, so the reader never
            // wakes to an empty queue.
            if (!_frameSemaphore.Wait(0))
                break;
            if (!_frameQueue.TryDequeue(out _))
            {
                _frameSemaphore.Release();
                break;
            }
            Interlocked.Decrement(ref _currentQueueSize);
        }
        
        _frameQueue.Enqueue(frame);
        Interlocked.Increment(ref _currentQueueSize);
        
        // Сигнализируем что есть новый кадр
        _frameSemaphore.Release();
    }

    /// <summary>
    /// Ожидает следующий кадр.
    /// </summary>
    /// <param name="ct">Токен отмены</param>
    /// <returns>Кадр или null если подписчик был отменён</returns>
    public async Task<byte[]?> GetNextFrameAsync(CancellationToken ct)
    {
        if (_disposed) return null;
        
        try
        {
            using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(ct, _disposeCts.Token);
            await _frameSemaphore.WaitAsync(linkedCts.Token);
            // A wake-up from Complete or a drained queue finds nothing here and gives null, which
            // means end of stream.
            if (_frameQueue.TryDequeue(out var frame))
            {
                Interlocked.Decrement(ref _currentQueueSize);
                return frame;
            }
        }
        catch (ObjectDisposedException)
        {
            // Dispose can run during the wait; the reader then sees null instead of an exception.
            return null;
        }
        catch (OperationCanceledException) when (!ct.IsCancellationRequested)
        {
            return null;
        }
        
        return null;
    }

    /// <summary>
    /// Сигнализирует что больше нет кадров.
    /// </summary>
    public void Complete()
    {
        if (_disposed) return;
        try
        {
            _frameSemaphore.Release();
        }
        catch (ObjectDisposedException)
        {
            // Already disposed, safe to ignore
        }
    }

    /// <summary>
    /// Количество кадров в очереди (для отладки).
    /// </summary>
    public int CurrentQueueSize => _currentQueueSize;

    /// <summary>
    /// Освобождает ресурсы.
    /// </summary>
    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        
        // Очищаем очередь
        while (_frameQueue.TryDequeue(out _))
        {
            Interlocked.Decrement(ref _currentQueueSize);
        }
        
        _disposeCts.Cancel();
        _frameSemaphore?.Dispose();
    }
}
