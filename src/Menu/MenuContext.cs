namespace NORDERIA.Menu
{
    /// <summary>
    /// Contexto de la escena que registra MenuSceneBinder. MainMenu va primero: es el valor por
    /// defecto del binder.
    /// </summary>
    public enum MenuContext
    {
        MainMenu,
        InGame
    }
}
