/// <summary>
/// Base for effects that may alter a named attribute of a T. Every overload returns its input
/// unchanged, so a subclass overrides only the overloads for the value types it changes, and the
/// overload is picked by the argument's static type.
/// </summary>
public class Modifier<T>
{
    public virtual O ApplyEffect<O>(O attribute, string attributeName)
    {
        return attribute;
    }

    public virtual int ApplyEffect(int attribute, string attributeName)
    {
        return attribute;
    }

    public virtual float ApplyEffect(float attribute, string attributeName)
    {
        return attribute;
    }

    public virtual bool ApplyEffect(bool attribute, string attributeName)
    {
        return attribute;
    }
}
