/// <summary>
/// Takes its arguments as an untyped array and returns one untyped result.
/// </summary>
public delegate object CallableFunction(object[] args);
