namespace VallaTro.Enums
{
    /// <summary>
    /// Which update popup the main window opens.
    /// </summary>
    public enum UpdatingPopupType
    {
        ReadyToInstall,
        DownloadProgress
    }
}
