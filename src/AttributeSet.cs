/*
 * Keeps attribute sets in step with one shared pool of attribute units. AttributeNotifier is a
 * lazily created singleton that holds every pooled unit and every registered set. Adding or
 * removing a unit forwards it to all registered sets and then raises onAttributeChanged, and a
 * newly registered set is handed every unit already in the pool. AttributeSet maps each attribute
 * type to one slot, built by InitSlots, and passes a unit only to the slot of its template type,
 * ignoring types it has no slot for. InitSlots must run before a set can hold anything, and
 * Release takes the set off the notifier's list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Logger = ALVOFEN.DebugLogger;

public class AttributeNotifier
{
    private static AttributeNotifier _instance;
    public List<AttributeUnit> attributeUnits { get; private set; } = new List<AttributeUnit>();
    private List<AttributeSet> mAttributeSets = new List<AttributeSet>();
    public static event Action onAttributeChanged;

    public static AttributeNotifier instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AttributeNotifier();
            }
            return _instance;
        }
    }

    public void AddAttributeUnit(AttributeUnit attributeUnit)
    {
        attributeUnits.Add(attributeUnit);
        for (int i = 0, imax = mAttributeSets.Count; i < imax; i++)
        {
            mAttributeSets[i].Add(attributeUnit);
        }

        // The event fires only after every registered set has received the unit. Registering or
        // unregistering a set does not raise it.
        onAttributeChanged?.Invoke();
    }

    public void RemoveAttributeUnit(AttributeUnit attributeUnit)
    {
        attributeUnits.Remove(attributeUnit);
        for (int i = 0, imax = mAttributeSets.Count; i < imax; i++)
        {
            mAttributeSets[i].Remove(attributeUnit);
        }

        onAttributeChanged?.Invoke();
    }

    public void RegistAttributeSet(AttributeSet attributeSet)
    {
        mAttributeSets.Add(attributeSet);
        // Back-fills the new set with every unit already in the pool, so a set registered late
        // still holds units that were added before it.
        for (int i = 0, imax = attributeUnits.Count; i < imax; i++)
        {
            attributeSet.Add(attributeUnits[i]);
        }
    }

    public void UnregistAttributeSet(AttributeSet attributeSet)
    {
        mAttributeSets.Remove(attributeSet);
    }
}

public class AttributeSet
{
    public Dictionary<AttributeType, AttributeSlot> attributeSlots { get; private set; } = new Dictionary<AttributeType, AttributeSlot>();

    /// <summary>
    /// Returns null rather than throwing for a type with no slot, and Add and Remove rely on that
    /// to skip units of other types.
    /// </summary>
    public AttributeSlot this[AttributeType type]
    {
        get
        {
            if (!attributeSlots.ContainsKey(type))
                return null;
            return attributeSlots[type];
        }
    }

    public void InitSlots(AttributeUnit au)
    {
        var list = new List<AttributeUnit>();
        list.Add(au);
        InitSlots(list);
    }

    public void InitSlots(List<AttributeUnit> attributeUnits)
    {
        // Dictionary.Add throws ArgumentException if two units in the list share a template type.
        attributeSlots.Clear();
        for (int i = 0, imax = attributeUnits.Count; i < imax; i++)
        {
            attributeSlots.Add(attributeUnits[i].template.type, new AttributeSlot(attributeUnits[i]));
        }
        // Unregistering first keeps the set from being listed twice when InitSlots runs again.
        // Registering then pushes every pooled unit into the fresh slots.
        AttributeNotifier.instance.UnregistAttributeSet(this);
        AttributeNotifier.instance.RegistAttributeSet(this);
    }

    public void InitSlots(List<AttributeUnitTemplate> attributeUnitTemplates, string valueStr)
    {
        attributeSlots.Clear();
        // The values are matched to templates by position: the i-th template takes the i-th value.
        // Too few values throws, and extra values are ignored. For example, "10,0.5" with two
        // templates gives 10 and 0.5. Values are read with '.' as the decimal point, whatever the
        // culture.
        var values = valueStr.Split(',');
        for (int i = 0, imax = attributeUnitTemplates.Count; i < imax; i++)
        {
            attributeSlots.Add(attributeUnitTemplates[i].type, new AttributeSlot(new AttributeUnit(attributeUnitTemplates[i], float.Parse(values[i], CultureInfo.InvariantCulture))));
        }
        AttributeNotifier.instance.UnregistAttributeSet(this);
        AttributeNotifier.instance.RegistAttributeSet(this);
    }

    public void Release()
    {
        AttributeNotifier.instance.UnregistAttributeSet(this);
    }

    /// <summary>
    /// A unit whose type has no slot in this set is ignored.
    /// </summary>
    public void Add(AttributeUnit attributeUnit)
    {
        if (this[attributeUnit.template.type] != null)
        {
            this[attributeUnit.template.type].Add(attributeUnit);
        }
    }

    public void Remove(AttributeUnit attributeUnit)
    {
        if (this[attributeUnit.template.type] != null)
        {
            this[attributeUnit.template.type].Remove(attributeUnit);
        }
    }
}
