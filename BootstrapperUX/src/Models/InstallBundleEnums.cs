namespace BootstrapperUX.Models
{
    /// <summary>
    /// Log sends a message when its Type is less than or equal to Log.Level, so the default Level,
    /// Message, lets every type through and a lower Level drops the less severe ones.
    /// </summary>
    public enum LogMessageType
    {
        Error,
        Warning,
        Notice,
        Message
    }

    public enum InstallBundleState
    {
        Initializing,
        Idle,
        Planning,
        Applying,
        Canceling,
        Finalize
    }

    public enum InstallBundleResult
    {
        Unknown,
        Success,
        Failed,
        Cancelled,
        Blocked,
        Help
    }

    /// <summary>
    /// The bundle's exit code. Where a code goes with an Error_N string its value is N.
    /// </summary>
    public enum ReturnCode
    {
        SUCCESS = 0,
        LOW_BATTERY_LEVEL = 1,
        UNSUPPORTED_OS = 2,
        UNSUPPORTED_PLATFORM = 3,
        UNSUPPORTED_ADAPTER = 4,
        NEWER_PRODUCT_FOUND = 5,
        UNSUPPORTED_PRODUCT_UPGRADE = 6,
        BLOCKED_EXTENSION = 107,
        PENDING_REBOOT = 350,
        CANCELED = 1602,
        ERROR = 1603,
        INSTALLER_ALREADY_RUNNING = 1618,
        OEM_BLOCK = 1625,
        REBOOT_REQUIRED = 3010
    }

    public enum NotificationImages
    {
        Asterisk,
        Error,
        Exclamation,
        Hand,
        Information,
        Question,
        Warning
    }

    public enum NotificationButtons
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel
    }

    /// <summary>
    /// None is what a popup closed from its title bar leaves
    /// </summary>
    public enum NotificationResults
    {
        None,
        OK,
        Cancel,
        Yes,
        No
    }
}
