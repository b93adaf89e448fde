/*
 * Wraps a list of social player profiles, keeping the caller's list reference rather than a copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGSocialPlayerList
    {
        public List<GGSocialPlayer> PlayerList;

        public GGSocialPlayerList(List<GGSocialPlayer> i_playerList)
        {
            PlayerList = i_playerList;
        }
    }
}
