/*
 * Empty serializable game-state payload stored inside each save slot record.
 */
using System;

namespace NORDERIA.Save
{
    [Serializable]
    public sealed class GameStateData
    {
    }
}
