namespace NORDERIA.Save
{
    /// <summary>
    /// Resumen de un slot de cinta (una cinta = un archivo físico).
    /// </summary>
    public sealed class SaveSlotMetadata
    {
        /// <summary>True si el archivo del slot existe en disco (independiente de si el JSON se puede leer).</summary>
        public bool hasData;

        /// <summary>Fecha del guardado en formato ISO 8601 (UTC), la escribe TrySaveSlot al guardar.</summary>
        public string timestamp = "";

        /// <summary>
        /// Scene name from the last save. It is empty when the slot is missing or its JSON fails to
        /// load.
        /// </summary>
        public string currentScene = "";
    }
}
