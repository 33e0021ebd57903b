// Stand-in for the discontinued Poly service's toolkit: the service is gone, so every request answers
// with a failed status.
using System;
using UnityEngine;

namespace PolyToolkit
{
    public class PolyStatusOr<T>
    {
        public bool Ok { get; }
        public T Value { get; }
        public string Status { get; }
        public PolyStatusOr(string error) { Ok = false; Status = error; }
    }

    public class PolyAsset
    {
        public string name, displayName, authorName, description;
    }

    public class PolyImportResult
    {
        public GameObject gameObject;
    }

    public class PolyImportOptions
    {
        public static PolyImportOptions Default() => new PolyImportOptions();
    }

    public static class PolyApi
    {
        const string Gone = "The Poly service is no longer available.";

        /// <summary>
        /// The callback runs at once, inside this call, with a failed status, where the toolkit
        /// answered only after a web request.
        /// </summary>
        public static void GetAsset(string assetName, Action<PolyStatusOr<PolyAsset>> callback) => callback(new PolyStatusOr<PolyAsset>(Gone));

        public static void Import(PolyAsset asset, PolyImportOptions options, Action<PolyAsset, PolyStatusOr<PolyImportResult>> callback) => callback(asset, new PolyStatusOr<PolyImportResult>(Gone));
    }
}
