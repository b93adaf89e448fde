/*
 * Pairs an experiment id with an attribute dictionary; the constructor stores both references as
 * given, without copying them.
 */
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    /*
    * Offer Request Model
    */
    public class OfferRequest
    {
        public string experimentID;
        public Dictionary<string, object> attributes;

        public OfferRequest(string experimentID, Dictionary<string, object> attributes)
        {
            this.experimentID = experimentID;
            this.attributes = attributes;
        }
    }
}
