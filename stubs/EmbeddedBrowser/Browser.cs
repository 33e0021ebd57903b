// Stand-in for the ZenFulcrum embedded browser: no page runs here. The browser keeps the text handed
// to the page's editor ("replaceText"), and EvalJS answers with what the page holds; promises resolve at once.
using System;
using UnityEngine;

namespace ZenFulcrum.EmbeddedBrowser
{
    public class JSONNode
    {
        readonly object value;
        public JSONNode(object value) { this.value = value; }
        public static implicit operator JSONNode(string s) => new JSONNode(s);
        public static explicit operator string(JSONNode n) => n?.value?.ToString();
        public override string ToString() => value?.ToString() ?? "";
    }

    public interface IPromise<T>
    {
        IPromise<TNext> Then<TNext>(Func<T, TNext> onResolved);
        void Done(Action<T> onResolved);
        void Done();
    }

    public class Promise<T> : IPromise<T>
    {
        readonly T value;
        public Promise(T value) { this.value = value; }
        public IPromise<TNext> Then<TNext>(Func<T, TNext> onResolved) => new Promise<TNext>(onResolved(value));
        public void Done(Action<T> onResolved) => onResolved(value);
        public void Done() { }
    }

    public class Browser : MonoBehaviour
    {
        // The editor text the page holds: set through "replaceText", or as a user's edit would.
        public string PageText = "";

        public IPromise<JSONNode> CallFunction(string name, params JSONNode[] arguments)
        {
            if (name == "replaceText" && arguments.Length > 0) PageText = (string)arguments[0];
            return new Promise<JSONNode>(null);
        }

        public IPromise<JSONNode> EvalJS(string script, string scriptURL = "scripted command") => new Promise<JSONNode>(new JSONNode(PageText));
    }
}
