/*
 * Root settings record serialized to JSON: settings version, friend profiles and the active friend
 * id.
 */
using System;
using System.Collections.Generic;

namespace NORDERIA.Save
{
    [Serializable]
    public sealed class DefaultSettings
    {
        public int settingsVersion = 1;
        public List<FriendProfileData> friends = new List<FriendProfileData>();
        public string activeFriendId = "";
    }
}
