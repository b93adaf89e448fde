/*
 * Adds to IHttpAdapter a Post overload whose optional arguments carry a header flag and a
 * dictionary of extra request headers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Http
{
    public interface IHttpAdapterWithHeader : IHttpAdapter
    {
        void Post(string i_url, byte[] i_payload, HttpResponseHandler i_callback, bool i_includeHTTPHeader = false, Dictionary<string, string> i_headers = null);
    }

}
