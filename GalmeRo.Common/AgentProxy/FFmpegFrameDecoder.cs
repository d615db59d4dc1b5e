/*
 * Decodes compressed video packets, H.264 by default, and re-encodes each decoded picture as a
 * JPEG byte array. A caller feeds DecodeFrameToJpeg with packets in stream order. The codec
 * context keeps reference pictures and parameter sets between calls, so one instance serves one
 * stream. Each picture passes through an optional bob filter, a scaler to packed RGB24, a second
 * scaler to YUVJ420P and the MJPEG encoder. The scalers, buffers and encoder are built from the
 * first picture and rebuilt when its size changes, and repeated decode failures flush the decoder
 * and drop input until an IDR slice arrives.
 */
using System.Runtime.InteropServices;
using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging;

namespace GalmeRo.Common.AgentProxy;

public class FFmpegFrameDecoder : IDisposable
{
    private readonly ILogger? _logger;
    /// <summary>
    /// Opened in the constructor and freed only by Dispose; it carries reference pictures and
    /// parameter sets from one call to the next.
    /// </summary>
    private unsafe AVCodecContext* _codecContext;
    /// <summary>
    /// Reused for every picture the decoder returns; each avcodec_receive_frame overwrites its
    /// contents.
    /// </summary>
    private unsafe AVFrame* _frame;
    /// <summary>
    /// Frame shell whose data[0] points at an av_malloc'd RGB24 buffer owned by this class, which
    /// is why that buffer is freed separately with av_free.
    /// </summary>
    private unsafe AVFrame* _frameRGB;
    private unsafe SwsContext* _swsContext;
    private unsafe AVPacket* _packet;
    /// <summary>
    /// True once the scaler, RGB buffer and JPEG stage match _width and _height;
    /// ReleaseScalingResources sets it back to false.
    /// </summary>
    private bool _initialized;
    private bool _disposed;
    private int _width;
    private int _height;
    /// <summary>
    /// Value on a 0–100 scale that InitializeJpegEncoder maps to one fixed MJPEG quantizer.
    /// </summary>
    private readonly int _jpegQuality;
    /// <summary>
    /// _jpegContext, _swsContextJpeg, _frameYUV, _yuvBuffer and _jpegPacket form the JPEG stage;
    /// InitializeJpegEncoder creates them together and ReleaseScalingResources frees them together.
    /// </summary>
    private unsafe AVCodecContext* _jpegContext;
    private unsafe SwsContext* _swsContextJpeg;
    private unsafe AVFrame* _frameYUV;
    private unsafe byte* _yuvBuffer;
    private unsafe AVPacket* _jpegPacket;
    /// <summary>
    /// Counts failed receives in a row; any successfully decoded picture resets it to zero.
    /// </summary>
    private int _consecutiveErrors;
    private const int MaxConsecutiveErrors = 5;
    /// <summary>
    /// 10 MiB, that is 10,485,760 bytes; longer inputs are rejected before they reach FFmpeg.
    /// </summary>
    private const int MaxFrameSize = 10 * 1024 * 1024;
    /// <summary>
    /// Set after MaxConsecutiveErrors failures; while it is true, packets whose first NAL unit is
    /// not IDR, SPS or PPS are dropped.
    /// </summary>
    private bool _waitingForIFrame; // Watch/recover error policy

    /// <summary>
    /// Runs once per process before any instance exists, so the native libraries are bound before
    /// the constructor calls into them.
    /// </summary>
    static FFmpegFrameDecoder()
    {
        FFmpegBinariesHelper.RegisterFFmpegBinaries();
    }

    /// <summary>
    /// Opens only the decoder here; the JPEG encoder waits for the first picture because its size
    /// is not known before that.
    /// </summary>
    public unsafe FFmpegFrameDecoder(AVCodecID codecId = AVCodecID.AV_CODEC_ID_H264, int jpegQuality = 85, ILogger? logger = null)
    {
        _logger = logger;
        _jpegQuality = jpegQuality;

        try
        {
            var codec = ffmpeg.avcodec_find_decoder(codecId);
            if (codec == null)
                throw new InvalidOperationException($"Codec {codecId} not found");

            _codecContext = ffmpeg.avcodec_alloc_context3(codec);
            if (_codecContext == null)
                throw new InvalidOperationException("Failed to allocate codec context");

            // Low-delay mode, fast mode and a single thread keep the decoder from holding back
            // pictures across several packets, as frame threading would.
            _codecContext->flags |= ffmpeg.AV_CODEC_FLAG_LOW_DELAY;
            _codecContext->flags2 |= ffmpeg.AV_CODEC_FLAG2_FAST;
            _codecContext->thread_count = 1;
            _codecContext->thread_type = 0;

            var result = ffmpeg.avcodec_open2(_codecContext, codec, null);
            if (result < 0)
                throw new InvalidOperationException($"Failed to open codec: {result}");

            _frame = ffmpeg.av_frame_alloc();
            _frameRGB = ffmpeg.av_frame_alloc();
            _packet = ffmpeg.av_packet_alloc();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Failed to initialize FFmpeg decoder");
            // Dispose copes with a half-built object because every release checks for null;
            // rethrowing keeps a half-open instance from reaching the caller.
            Dispose();
            throw;
        }
    }

    /// <summary>
    /// Returns the JPEG of the last picture this packet released. It returns null when the packet
    /// is too large, when it is skipped while waiting for an IDR slice, when it produced no picture
    /// (for example a parameter set), or when decoding fails. After Dispose it throws instead of
    /// returning null.
    /// </summary>
    public unsafe byte[]? DecodeFrameToJpeg(byte[] encodedData)
    {
        if (_disposed)
            throw new ObjectDisposedException(nameof(FFmpegFrameDecoder));

        // Drop frame if left too large (DoS protection)
        if (encodedData.Length > MaxFrameSize)
        {
            _logger?.LogWarning("Frame too large: {Size} bytes, max allowed: {MaxSize} bytes", encodedData.Length, MaxFrameSize);
            return null;
        }

        try
        {
            // Are we waiting for I-frame?
            if (_waitingForIFrame && encodedData.Length > 4)
            {
                // Check NAL Unit Type in H.264 Annex B (after 00 00 00 01 or 00 00 01)
                var offset = 0;
                // Only the leading start code is inspected: 00 00 01 gives offset 3 and 00 00 00
                // 01 gives offset 4. Data without a leading start code leaves offset 0 and goes to
                // the decoder unchecked.
                if (encodedData[0] == 0x00 && encodedData[1] == 0x00)
                {
                    if (encodedData[2] == 0x01)
                        offset = 3;
                    else if (encodedData[2] == 0x00 && encodedData[3] == 0x01)
                        offset = 4;
                }

                if (offset > 0)
                {
                    // The low five bits of the NAL header give the type; for example a header byte
                    // 0x65 gives 0x65 & 0x1F = 5, an IDR slice.
                    var nalType = encodedData[offset] & 0x1F;
                    // NAL Type 5 = IDR (I-frame), 7 = SPS, 8 = PPS
                    if (nalType == 5 || ContainsIdrNal(encodedData))
                    {
                        _waitingForIFrame = false;
                        _logger?.LogInformation("I-frame received, resuming decoding after error recovery");
                    }
                    else if (nalType != 7 && nalType != 8)
                    {
                        // Not I-frame, SPS or PPS - skip
                        return null;
                    }
                }
            }

            // Pinning lets the packet point straight at the managed array without copying it; that
            // pointer is valid only inside this block.
            fixed (byte* encodedPtr = encodedData)
            {
                _packet->data = encodedPtr;
                _packet->size = encodedData.Length;

                ffmpeg.avcodec_send_packet(_codecContext, _packet);

                byte[]? jpegData = null;

                // Drains every picture the packet released. If several come out, each one is
                // converted, but only the last JPEG is returned.
                while (true)
                {
                    var receiveResult = ffmpeg.avcodec_receive_frame(_codecContext, _frame);
                    // EAGAIN means the decoder needs more input and EOF means it is drained;
                    // neither one counts toward the error limit.
                    if (receiveResult == ffmpeg.AVERROR(ffmpeg.EAGAIN) || receiveResult == ffmpeg.AVERROR_EOF)
                        break;
                    if (receiveResult < 0)
                    {
                        // Example: five failing receives in a row reach MaxConsecutiveErrors,
                        // flush the reference state and arm _waitingForIFrame. One good picture
                        // before the fifth resets the count.
                        _consecutiveErrors++;

                        // After X consecutive errors flush decoder and wait for I-frame
                        if (_consecutiveErrors >= MaxConsecutiveErrors)
                        {
                            _logger?.LogWarning("Too many consecutive decode errors ({Count}), flushing decoder and waiting for I-frame", _consecutiveErrors);
                            ffmpeg.avcodec_flush_buffers(_codecContext);
                            _waitingForIFrame = true;
                            _consecutiveErrors = 0;
                            break;
                        }

                        break;
                    }

                    _consecutiveErrors = 0;

                    // Scaler, RGB buffer and JPEG encoder are sized from the decoded frame and
                    // rebuilt whenever its resolution changes.
                    if (!_initialized || _frame->width != _width || _frame->height != _height)
                    {
                        // Frees the old scaler, RGB buffer and whole JPEG stage before the size
                        // fields change, so buffers sized for the previous resolution are never
                        // reused.
                        ReleaseScalingResources();
                        _width = _frame->width;
                        _height = _frame->height;

                        // SWS_FAST_BILINEAR for SIGNIFICANTLY faster scaling on CPU
                        var swsFlags = ffmpeg.SWS_FAST_BILINEAR;
                        // Converts from whatever pixel format the decoder reports to packed RGB24
                        // at the same size; it does not resize.
                        _swsContext = ffmpeg.sws_getContext(
                            _width, _height, (AVPixelFormat)_frame->format,
                            _width, _height, AVPixelFormat.AV_PIX_FMT_RGB24,
                            swsFlags, null, null, null);

                        if (_swsContext == null)
                            throw new InvalidOperationException("Failed to create SWS context");

                        // Alignment 1 means rows carry no padding, so the RGB stride is exactly
                        // width * 3; for example 1920x1080 needs 6,220,800 bytes. EncodeToJpeg
                        // relies on this stride.
                        var rgbBufferSize = ffmpeg.av_image_get_buffer_size(AVPixelFormat.AV_PIX_FMT_RGB24, _width, _height, 1);
                        var rgbBuffer = (byte*)ffmpeg.av_malloc((ulong)rgbBufferSize);

                        byte_ptrArray4 dstRGBData;
                        dstRGBData = new byte_ptrArray4();

                        int_array4 rgbLinesize;
                        rgbLinesize = new int_array4();

                        ffmpeg.av_image_fill_arrays(
                            ref dstRGBData, ref rgbLinesize,
                            rgbBuffer,
                            AVPixelFormat.AV_PIX_FMT_RGB24,
                            _width, _height, 1);

                        // The buffer stays owned by this class; ReleaseScalingResources and
                        // Dispose free it through data[0].
                        _frameRGB->data.UpdateFrom(dstRGBData);
                        _frameRGB->linesize.UpdateFrom(rgbLinesize);

                        _initialized = true;
                        InitializeJpegEncoder(_width, _height);
                    }

                    var frameToConvert = _frame;

                    // Deinterlace frame if it's interlaced
                    if ((_frame->flags & ffmpeg.AV_FRAME_FLAG_INTERLACED) != 0)
                    {
                        // The filtered frame is allocated for each picture and freed right after
                        // the scale below.
                        frameToConvert = DeinterlaceFrame(_frame);
                    }

                    // Scales all _height rows in one call, from the decoded or filtered frame into
                    // the RGB buffer.
                    ffmpeg.sws_scale(
                        _swsContext,
                        frameToConvert->data,
                        frameToConvert->linesize,
                        0,
                        _height,
                        _frameRGB->data,
                        _frameRGB->linesize);

                    // Clean deinterlaced frame if was created
                    if (frameToConvert != _frame)
                    {
                        var deinterlacedFrame = frameToConvert;
                        ffmpeg.av_frame_free(&deinterlacedFrame);
                    }

                    // Only data[0] is passed because RGB24 is a single packed plane.
                    jpegData = EncodeToJpeg(_frameRGB->data[0], _width, _height);
                }

                return jpegData;
            }
        }
        catch (Exception ex)
        {
            // Failures such as a missing scaler or encoder error drop only this packet; the
            // decoder context stays open for the next one.
            _logger?.LogError(ex, "Error decoding frame");
            return null;
        }
    }

    /// <summary>
    /// Returns a new frame with the same format, size and colour metadata, owned by the caller.
    /// Each inner row is the weighted average (prev + 2*cur + next) / 4 of itself and its
    /// neighbours; for example 100, 200, 100 gives 150. The top and bottom rows are copied. Plane
    /// sizes assume three 4:2:0 planes, with chroma at half width and half height by integer
    /// division.
    /// </summary>
    private unsafe AVFrame* DeinterlaceFrame(AVFrame* interlacedFrame)
    {
        // Create new frame for deinterlaced data
        var deinterlacedFrame = ffmpeg.av_frame_alloc();
        deinterlacedFrame->format = interlacedFrame->format;
        deinterlacedFrame->width = interlacedFrame->width;
        deinterlacedFrame->height = interlacedFrame->height;
        deinterlacedFrame->color_range = interlacedFrame->color_range;
        deinterlacedFrame->colorspace = interlacedFrame->colorspace;
        deinterlacedFrame->color_primaries = interlacedFrame->color_primaries;
        deinterlacedFrame->color_trc = interlacedFrame->color_trc;

        // Allocate buffer for deinterlaced frame
        if (ffmpeg.av_frame_get_buffer(deinterlacedFrame, 0) < 0)
        {
            throw new InvalidOperationException("Failed to allocate deinterlaced frame buffer");
        }

        // Simple bob deinterlacing: interpolate missing lines
        // For YUV420P format: Y plane is full resolution, U and V are half resolution
        for (uint plane = 0; plane < 3; plane++)
        {
            var srcData = interlacedFrame->data[plane];
            var dstData = deinterlacedFrame->data[plane];
            var srcLinesize = interlacedFrame->linesize[plane];
            var dstLinesize = deinterlacedFrame->linesize[plane];

            // Different dimensions for Y plane vs U/V planes
            int planeHeight, planeWidth;
            if (plane == 0)
            {
                planeHeight = interlacedFrame->height;
                planeWidth = interlacedFrame->width;
            }
            else
            {
                planeHeight = interlacedFrame->height / 2;
                planeWidth = interlacedFrame->width / 2;
            }

            // Interpolate line by line
            for (int y = 0; y < planeHeight; y++)
            {
                var srcRow = srcData + y * srcLinesize;
                var dstRow = dstData + y * dstLinesize;

                // For edge rows (first and last), just copy
                if (y == 0 || y == planeHeight - 1)
                {
                    // Copies planeWidth bytes, not the full stride, so any padding in the
                    // destination row stays as allocated.
                    System.Buffer.MemoryCopy(srcRow, dstRow, planeWidth, planeWidth);
                }
                else
                {
                    // Interpolate 3 lines: previous, current, next
                    var prevRow = srcData + (y - 1) * srcLinesize;
                    var nextRow = srcData + (y + 1) * srcLinesize;

                    // Simple bob deinterlacing
                    for (int x = 0; x < planeWidth; x++)
                    {
                        var interpolated = (prevRow[x] + srcRow[x] * 2 + nextRow[x]) / 4;
                        dstRow[x] = (byte)interpolated;
                    }
                }
            }
        }

        // Copy timing information
        deinterlacedFrame->pts = interlacedFrame->pts;
        deinterlacedFrame->pkt_dts = interlacedFrame->pkt_dts;

        // Clear interlaced flag on deinterlaced frame
        deinterlacedFrame->flags &= ~ffmpeg.AV_FRAME_FLAG_INTERLACED;

        return deinterlacedFrame;
    }

    /// <summary>
    /// Called whenever a decoded frame sets or changes the size; the YUV frame, buffer and scaler
    /// built here last until the size changes or Dispose.
    /// </summary>
    private unsafe void InitializeJpegEncoder(int width, int height)
    {
        var jpegCodec = ffmpeg.avcodec_find_encoder(AVCodecID.AV_CODEC_ID_MJPEG);
        if (jpegCodec == null)
            throw new InvalidOperationException("MJPEG encoder not found");

        _jpegContext = ffmpeg.avcodec_alloc_context3(jpegCodec);
        if (_jpegContext == null)
            throw new InvalidOperationException("Failed to allocate JPEG context");

        _jpegContext->width = width;
        _jpegContext->height = height;
        _jpegContext->pix_fmt = AVPixelFormat.AV_PIX_FMT_YUVJ420P;
        // The encoder needs a time base to open; 1/25 supplies one.
        _jpegContext->time_base = new AVRational { num = 1, den = 25 };
        _jpegContext->color_range = AVColorRange.AVCOL_RANGE_JPEG;
        // Setting qmin equal to qmax fixes the quantizer. Quality 85 gives 85*30/100 = 25 and 31 −
        // 25 = 6; quality 100 gives 1, the finest, and 0 gives 31, the coarsest. Integer division
        // truncates.
        _jpegContext->qmin = _jpegContext->qmax = 31 - (_jpegQuality * 30 / 100);

        if (ffmpeg.avcodec_open2(_jpegContext, jpegCodec, null) < 0)
            throw new InvalidOperationException("Failed to open JPEG encoder");

        // Allocate YUV frame for JPEG encoding
        _frameYUV = ffmpeg.av_frame_alloc();
        _frameYUV->format = (int)AVPixelFormat.AV_PIX_FMT_YUVJ420P;
        _frameYUV->width = width;
        _frameYUV->height = height;
        _frameYUV->color_range = AVColorRange.AVCOL_RANGE_JPEG;

        // As with the RGB buffer, alignment 1 packs the three planes back to back with no row
        // padding.
        var yuvBufferSize = ffmpeg.av_image_get_buffer_size(AVPixelFormat.AV_PIX_FMT_YUVJ420P, width, height, 1);
        _yuvBuffer = (byte*)ffmpeg.av_malloc((ulong)yuvBufferSize);

        byte_ptrArray4 dstYUVData;
        dstYUVData = new byte_ptrArray4();

        int_array4 yuvLinesize;
        yuvLinesize = new int_array4();

        ffmpeg.av_image_fill_arrays(
            ref dstYUVData, ref yuvLinesize,
            _yuvBuffer,
            AVPixelFormat.AV_PIX_FMT_YUVJ420P,
            width, height, 1);

        _frameYUV->data.UpdateFrom(dstYUVData);
        _frameYUV->linesize.UpdateFrom(yuvLinesize);

        // SWS context for RGB24 -> YUVJ420P
        _swsContextJpeg = ffmpeg.sws_getContext(
            width, height, AVPixelFormat.AV_PIX_FMT_RGB24,
            width, height, AVPixelFormat.AV_PIX_FMT_YUVJ420P,
            ffmpeg.SWS_BILINEAR, null, null, null);

        if (_swsContextJpeg == null)
            throw new InvalidOperationException("Failed to create JPEG SWS context");

        // One output packet is reused for every picture; EncodeToJpeg unrefs it before each
        // encode.
        _jpegPacket = ffmpeg.av_packet_alloc();
    }

    /// <summary>
    /// Scans the whole packet for a 00 00 01 start code followed by an IDR header, so an IDR slice
    /// placed after SPS/PPS units is still found. Four-byte start codes also match because they end
    /// in 00 00 01.
    /// </summary>
    private static bool ContainsIdrNal(byte[] data)
    {
        for (var i = 0; i + 3 < data.Length; i++)
        {
            if (data[i] == 0x00 && data[i + 1] == 0x00 && data[i + 2] == 0x01 && (data[i + 3] & 0x1F) == 5)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Frees everything that depends on picture size. It keeps the decoder context, the decoded
    /// frame, the RGB frame shell and the input packet. Each pointer is set to null, so a later
    /// call or Dispose does not free it again.
    /// </summary>
    private unsafe void ReleaseScalingResources()
    {
        if (_swsContext != null)
        {
            ffmpeg.sws_freeContext(_swsContext);
            _swsContext = null;
        }

        if (_frameRGB != null && _frameRGB->data[0] != null)
        {
            ffmpeg.av_free(_frameRGB->data[0]);
            _frameRGB->data[0] = null;
        }

        if (_jpegPacket != null)
        {
            var jpegPacket = _jpegPacket;
            ffmpeg.av_packet_free(&jpegPacket);
            _jpegPacket = null;
        }

        if (_yuvBuffer != null)
        {
            ffmpeg.av_free(_yuvBuffer);
            _yuvBuffer = null;
        }

        if (_frameYUV != null)
        {
            var frameYUV = _frameYUV;
            ffmpeg.av_frame_free(&frameYUV);
            _frameYUV = null;
        }

        if (_swsContextJpeg != null)
        {
            ffmpeg.sws_freeContext(_swsContextJpeg);
            _swsContextJpeg = null;
        }

        if (_jpegContext != null)
        {
            var jpegContext = _jpegContext;
            ffmpeg.avcodec_free_context(&jpegContext);
            _jpegContext = null;
        }

        _initialized = false;
    }

    /// <summary>
    /// Converts the RGB24 buffer to YUVJ420P in _frameYUV, encodes it and returns a managed copy,
    /// since the packet buffer is reused on the next call. A failed send or receive throws, and
    /// DecodeFrameToJpeg turns that into null.
    /// </summary>
    private unsafe byte[] EncodeToJpeg(byte* rgbData, int width, int height)
    {
        // Prepare source data for RGB24
        var srcData = new byte*[8];
        srcData[0] = rgbData;
        var srcLinesize = new int[8];
        // Packed RGB24 with no padding, so for example a 1920-pixel row is 5,760 bytes.
        srcLinesize[0] = width * 3;

        // Convert RGB24 -> YUVJ420P
        ffmpeg.sws_scale(
            _swsContextJpeg,
            srcData,
            srcLinesize,
            0, height,
            _frameYUV->data,
            _frameYUV->linesize);

        // Releases the previous JPEG's data so the packet can be filled again.
        ffmpeg.av_packet_unref(_jpegPacket);

        var sendResult = ffmpeg.avcodec_send_frame(_jpegContext, _frameYUV);
        if (sendResult < 0)
            throw new InvalidOperationException("Failed to send frame to JPEG encoder");

        // MJPEG encodes each frame on its own, so a single receive after a single send gets the
        // packet.
        var receiveResult = ffmpeg.avcodec_receive_packet(_jpegContext, _jpegPacket);
        if (receiveResult < 0)
            throw new InvalidOperationException("Failed to receive JPEG packet");

        // Copy to managed array
        var jpegData = new byte[_jpegPacket->size];
        Marshal.Copy((IntPtr)_jpegPacket->data, jpegData, 0, _jpegPacket->size);

        return jpegData;
    }

    /// <summary>
    /// Releases every native allocation, including the size-dependent ones, and marks the instance
    /// so later decode calls throw; a second call returns at once.
    /// </summary>
    public unsafe void Dispose()
    {
        if (_disposed)
            return;

        _disposed = true;

        if (_frame != null)
        {
            var frame = _frame;
            ffmpeg.av_frame_free(&frame);
            _frame = null;
        }

        if (_frameRGB != null)
        {
            // The RGB buffer was attached by pointer, not as a reference-counted buffer, so
            // av_frame_free would not release it; it is freed first.
            if (_frameRGB->data[0] != null)
                ffmpeg.av_free(_frameRGB->data[0]);

            var frameRGB = _frameRGB;
            ffmpeg.av_frame_free(&frameRGB);
            _frameRGB = null;
        }

        if (_packet != null)
        {
            var packet = _packet;
            ffmpeg.av_packet_free(&packet);
            _packet = null;
        }

        if (_swsContext != null)
        {
            ffmpeg.sws_freeContext(_swsContext);
            _swsContext = null;
        }

        if (_codecContext != null)
        {
            var codecContext = _codecContext;
            ffmpeg.avcodec_free_context(&codecContext);
            _codecContext = null;
        }

        if (_jpegPacket != null)
        {
            var jpegPacket = _jpegPacket;
            ffmpeg.av_packet_free(&jpegPacket);
            _jpegPacket = null;
        }

        if (_yuvBuffer != null)
        {
            ffmpeg.av_free(_yuvBuffer);
            _yuvBuffer = null;
        }

        if (_frameYUV != null)
        {
            var frameYUV = _frameYUV;
            ffmpeg.av_frame_free(&frameYUV);
            _frameYUV = null;
        }

        if (_swsContextJpeg != null)
        {
            ffmpeg.sws_freeContext(_swsContextJpeg);
            _swsContextJpeg = null;
        }

        if (_jpegContext != null)
        {
            var jpegContext = _jpegContext;
            ffmpeg.avcodec_free_context(&jpegContext);
            _jpegContext = null;
        }
    }
}
