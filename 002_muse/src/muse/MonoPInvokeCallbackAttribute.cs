/*
 * Marker attribute recording the delegate type that a native-callable static method matches.
 */
namespace muse {
    using UnityEngine;
    using System;

    public class MonoPInvokeCallbackAttribute : System.Attribute {
        private Type type;
        public MonoPInvokeCallbackAttribute(Type t) {
            type = t;
        }
    }
}
