namespace NORDERIA.Save
{
    /// <summary>
    /// Almacén de textos por clave (p. ej. defaultSettings, friends/&lt;id&gt;/saves/slot_01).
    /// SaveService solo habla con esta interfaz.
    /// </summary>
    public interface ISaveRepository
    {
        bool Exists(string key);
        string Read(string key);
        bool Write(string key, string content);
        bool Delete(string key);
    }
}
