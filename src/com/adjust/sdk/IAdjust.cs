/*
 * Contract that an Adjust implementation fulfils: start it with a config, track events, toggle
 * enabled and offline modes, and forward pause and resume.
 */
namespace com.adjust.sdk
{
    public interface IAdjust
    {
        bool isEnabled();
        void onPause();
        void onResume();
        void setEnabled(bool enabled);
        void setOfflineMode(bool enabled);
        void start(AdjustConfig adjustConfig);
        void trackEvent(AdjustEvent adjustEvent);
    }
}
