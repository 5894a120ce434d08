using UnityEngine;

namespace NORDERIA.Config
{
    /// <summary>
    /// ScriptableObject global con la configuración del juego.
    ///
    /// Se accede vía AppRoot.Config.
    /// </summary>
    [CreateAssetMenu(fileName = "GameConfig", menuName = "NORDERIA/Game Config")]
    public sealed class GameConfig : ScriptableObject
    {
        [Header("Escenas")]
        public string firstPlayableScene = "";
    }
}
