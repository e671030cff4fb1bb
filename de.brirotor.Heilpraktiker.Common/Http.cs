/*
 * Shares one HttpClient across the program. Its handler reads a credential cache that
 * AddCredential fills for each URI prefix and authentication type.
 */
using System;
using System.Net;
using System.Net.Http;

namespace de.brirotor.Heilpraktiker.Common;

public static class Http
{
    public static void AddCredential(Uri prefix, string authType, string username, string password)
    {
        clientHandler.Credentials = credentials;
        // Adding the same prefix and auth type twice makes CredentialCache throw.
        credentials.Add(prefix, authType, new NetworkCredential(username, password));
    }

    private static CredentialCache credentials = new CredentialCache();
    
    private static HttpClientHandler clientHandler = new HttpClientHandler();

    public static HttpClient HttpClient { get; } = new HttpClient(clientHandler);
}
