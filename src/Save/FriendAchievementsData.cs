/*
 * Empty serializable container stored on each friend profile for achievement data.
 */
using System;

namespace NORDERIA.Save
{
    [Serializable]
    public sealed class FriendAchievementsData
    {
    }
}
