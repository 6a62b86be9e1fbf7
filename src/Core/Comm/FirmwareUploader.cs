namespace CalnoRen.Comm
{
    /// <summary>
    /// Uploads new firmware to an instrument; a device without this support has none.
    /// </summary>
    public abstract class FirmwareUploader
    {
    }
}
