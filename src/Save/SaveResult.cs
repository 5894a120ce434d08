namespace NORDERIA.Save
{
    /// <summary>
    /// Resultado de SaveService.RequestAutoSave; SaveHotkeysHandler.ShowToast elige el mensaje.
    /// </summary>
    public enum SaveResult
    {
        Success,
        Failed,
        SlotCorrupted
    }
}
