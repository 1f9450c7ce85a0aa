/*
 * REST client interface whose Get and Post return an IEnumerator rather than a response, so the
 * RESTResponse reaches callers only through the Action listener argument; Post also takes the
 * encoded body bytes and a header dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Swrve.REST
{
    public interface IRESTClient
    {
        IEnumerator Get(string url, Action<RESTResponse> listener);
        IEnumerator Post(string url, byte[] encodedData, Dictionary<string, string> headers, Action<RESTResponse> listener);
    }
}
