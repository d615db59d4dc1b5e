using System.Runtime.InteropServices;
using FFmpeg.AutoGen;

namespace GalmeRo.Common.AgentProxy;

public static class FFmpegBinariesHelper
{
    private static bool _registered;

    /// <summary>
    /// Guarded by a plain flag, so it is idempotent only when not raced from several threads.
    /// </summary>
    public static void RegisterFFmpegBinaries()
    {
        if (_registered)
            return;

        var ffmpegPath = GetFFmpegPath();
        if (!string.IsNullOrEmpty(ffmpegPath))
        {
            // With no path found, RootPath keeps its default and binding relies on the system
            // loader search.
            FFmpeg.AutoGen.ffmpeg.RootPath = ffmpegPath;
            var mainDll = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "avcodec-62.dll" : "libavcodec.so.62";
            // The existence result is discarded, so a missing library is reported only when
            // binding or first use fails.
            File.Exists(Path.Combine(ffmpegPath, mainDll));
        }

        DynamicallyLoadedBindings.Initialize();

        // Set log level to ERROR to suppress deinterlacing warnings
        // AV_LOG_ERROR hides WARNING and INFO messages
        ffmpeg.av_log_set_level(ffmpeg.AV_LOG_ERROR);

        _registered = true;
    }

    /// <summary>
    /// Search order: FFMPEG_PATH, the app directory with a versioned avcodec library,
    /// ffmpeg/bin/{arch} then ffmpeg/{arch} on Windows, ffmpeg/, runtimes/{os}-{arch}/native; null
    /// if none exist.
    /// </summary>
    private static string? GetFFmpegPath()
    {
        // Check environment variable first
        var customPath = Environment.GetEnvironmentVariable("FFMPEG_PATH");
        if (!string.IsNullOrEmpty(customPath) && Directory.Exists(customPath))
            return customPath;

        var baseDir = AppContext.BaseDirectory;

        // Verify FFmpeg binaries exist in the app directory (Docker deployment)
        // Check for both Windows (7.1 = avcodec-61.dll) and Linux (7.1 = libavcodec.so.61) names
        if (File.Exists(Path.Combine(baseDir, "avcodec-62.dll")) ||
            File.Exists(Path.Combine(baseDir, "avcodec-61.dll")) ||
            File.Exists(Path.Combine(baseDir, "libavcodec.so.62")) ||
            File.Exists(Path.Combine(baseDir, "libavcodec.so.61")))
        {
            return baseDir;
        }

        // Fallback: Look in ffmpeg subdirectory
        var ffmpegDir = Path.Combine(baseDir, "ffmpeg");

        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        {
            var runtime = Environment.Is64BitProcess ? "x64" : "x86";
            // Check both ffmpeg/bin/{arch} and ffmpeg/{arch} paths
            var winPath = Path.Combine(ffmpegDir, "bin", runtime);
            if (Directory.Exists(winPath))
                return winPath;
            
            winPath = Path.Combine(ffmpegDir, runtime);
            if (Directory.Exists(winPath))
                return winPath;
        }

        // Check other common locations
        if (Directory.Exists(ffmpegDir))
            return ffmpegDir;

        // Try relative runtime paths
        var runtimesPath = Path.Combine(baseDir, "runtimes");
        if (Directory.Exists(runtimesPath))
        {
            var platform = Environment.OSVersion.Platform == PlatformID.Win32NT ? "win" : "linux";
            var arch = Environment.Is64BitProcess ? "x64" : "x86";
            var nativePath = Path.Combine(runtimesPath, $"{platform}-{arch}", "native");
            if (Directory.Exists(nativePath))
                return nativePath;
        }

        return null;
    }
}
