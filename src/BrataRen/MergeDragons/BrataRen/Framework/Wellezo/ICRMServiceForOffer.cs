using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Framework.Wellezo
{
    public interface ICRMServiceForOffer
    {
        /// <summary>
        /// Requests an offer triggered by a named event and its value.
        /// </summary>
        void RequestOffer(string i_eventName, string i_eventValue);
    }
}
