/// <summary>
/// Pairs a template with a float value. The == and != operators compare template and value, treat
/// two nulls as equal, and treat null versus non-null as unequal. Equals and GetHashCode keep
/// object identity, so they can disagree with == for two separate units.
/// </summary>
public class AttributeUnit
{
    public float value;
    public AttributeUnitTemplate template;

    public AttributeUnit(AttributeUnitTemplate _template, float _value)
    {
        template = _template;
        value = _value;
    }

    public static bool operator ==(AttributeUnit lhs, AttributeUnit rhs)
    {
        if (object.Equals(lhs, null) || object.Equals(rhs, null))
        {
            return object.Equals(rhs, lhs);
        }

        return lhs.template == rhs.template && lhs.value == rhs.value;
    }

    public static bool operator !=(AttributeUnit lhs, AttributeUnit rhs)
    {
        return !(lhs == rhs);
    }

    public override bool Equals(object obj)
    {
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
