/*
 * Declares the ResultType enum and six interfaces. The interfaces hold only method signatures, so
 * callers reach these operations through the interface type without depending on any particular
 * implementation.
 */
using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace IndustryReferences
{
    public enum ResultType
    {
        Ok,
        Error,
        NoFilter,
        AlreadySaved
    }

    public interface IOpenDocument
    {
        void OpenPDF(Uri uri, string hudText);
    }

    public interface IOpenVideo
    {
        void Open(Video video);
    }

    public interface IStatusBar
    {
        void ShowStatusBar();
        void HideStatusBar();
    }

    public interface IShare
    {
        void OpenShare(string text, bool print);
    }

    public interface ITracker
    {
        void TrackPage(string name);
        void OptOut(bool value);
    }

    public interface IProgressHud
    {
        void ShowHud(string text);
        /// <summary>
        /// The 0.0 default lets a caller omit the delay argument when hiding the hud.
        /// </summary>
        void HideHud(double delay = 0.0);
    }

}
