/// <summary>
/// Callback signature that takes a particle object and a user value, both typed as object.
/// </summary>
public delegate void ParticleCallBack(object particleObj, object userType);
