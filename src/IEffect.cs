/// <summary>
/// Effect contract: Init runs before the first Update, and Update returns true once the effect is
/// done.
/// </summary>
public abstract class IEffect
{
    public delegate void EffectCallback();

    public abstract void Init();

    public abstract bool Update();
}
