/*
 * Callback signature that hands over loaded resources in a dictionary keyed by string.
 */
using System.Collections.Generic;

public delegate void OnResourceLoadFinishCallback(Dictionary<string, object> resources);
