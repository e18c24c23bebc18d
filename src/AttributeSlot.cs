/*
 * Holds one attribute's base value and a list of modifier units sorted by template priority, and
 * caches their combined value. Add and Remove accept only units whose template type matches and
 * whose tag is in the slot's tag set. Each change, and Clear, marks the cache dirty, and the next
 * read of value recomputes it by applying every unit to the base in order. The text properties
 * read value, so they can trigger that recompute.
 */
using System.Collections.Generic;

public class AttributeSlot
{
    public AttributeUnitTemplate template { get; private set; }

    public float value
    {
        get
        {
            // Units apply in list order, so order matters: base 10 with plus 5 (priority 1) then
            // multiply 2 (priority 2) gives (10 + 5) * 2 = 30. Other algorithm types leave the
            // value unchanged. Changing a unit's value field in place does not mark the slot
            // dirty.
            if (mIsDirty)
            {
                mValue = baseValue;

                for (int iUnit = 0, unitCount = attributeUnits.Count; iUnit < unitCount; ++iUnit)
                {
                    AttributeUnit attributeUnit = attributeUnits[iUnit];

                    switch (attributeUnit.template.algorithm)
                    {
                        case AlgorithmType.multiply:
                            //乘法
                            mValue *= attributeUnit.value;
                            break;
                        case AlgorithmType.plus:
                            //加法
                            mValue += attributeUnit.value;
                            break;
                    }
                }

                mIsDirty = false;
            }

            return mValue;
        }
    }

    public float baseValue { get; private set; }

    /// <summary>
    /// 玩家UI需要区分局内外的描述，局外不需要KM转化
    /// </summary>
    public string description { get { return GameManager.GetText(template.description.key, value.ToString("0.##")); } }
    /// <summary>
    /// Casts value to int before formatting, so 12.9 becomes 12.
    /// </summary>
    public string descriptionKM { get { return GameManager.GetText(template.description.key, GameManager.KM((int)value)); } }
    /// <summary>
    /// Appends base and bonus, e.g. base 10 and value 30 give " (10+20)" with the bonus in bold
    /// green.
    /// </summary>
    public string details { get { return description + string.Format(" ({0}+<b><color=#00AF00FF>{1}</color></b>)", baseValue.ToString("0.##"), (value - baseValue).ToString("0.##")); } }

    public List<AttributeUnit> attributeUnits { get;  } = new List<AttributeUnit>();

    private bool mIsDirty = true;
    private float mValue;
    private AttributeType mAttributeType;
    private HashSet<string> mAttributeTags;

    public AttributeSlot(AttributeUnit attributeUnit)
    {
        template = attributeUnit.template;
        mAttributeType = template.type;
        mAttributeTags = new HashSet<string>();
        // Splits on commas, so a template tag "a,b" admits units tagged "a" or "b". The unit
        // passed in only supplies the base value and is not added to the list.
        string[] tags = template.tag.Split(',');

        for (int iTag = 0, tagCount = tags.Length; iTag < tagCount; ++iTag)
        {
            mAttributeTags.Add(tags[iTag]);
        }

        baseValue = attributeUnit.value;
    }

    /// <summary>
    /// 脏了
    /// </summary>
    private void Dirty()
    {
        mIsDirty = true;
    }

    /// <summary>
    /// 属于我的单元
    /// </summary>
    private bool IsBelong2Me(AttributeUnit unit)
    {
        return unit.template.type == mAttributeType && mAttributeTags.Contains( unit.template.tag);
    }

    /// <summary>
    /// 添加单元
    /// </summary>
    public void Add(AttributeUnit unit)
    {
        if (IsBelong2Me(unit) == false)
        {
            return;
        }

        int insertIndex = 0;

        // Stops at the first unit with a strictly higher priority, so a new unit goes after
        // existing units of equal priority.
        for (int unitCount = attributeUnits.Count; insertIndex < unitCount; ++insertIndex)
        {
            if (unit.template.priority < attributeUnits[insertIndex].template.priority)
            {
                break;
            }
        }

        attributeUnits.Insert(insertIndex, unit);
        Dirty();
    }

    /// <summary>
    /// 移除单元
    /// </summary>
    public void Remove(AttributeUnit unit)
    {
        if (IsBelong2Me(unit) == false)
        {
            return;
        }

        for (int iUnit = 0, unitCount = attributeUnits.Count; iUnit < unitCount; ++iUnit)
        {
            // Uses AttributeUnit's == operator, which matches template and value, so the first
            // equal unit is removed even if it is a different object.
            if (attributeUnits[iUnit] == unit)
            {
                attributeUnits.RemoveAt(iUnit);
                Dirty();
                return;
            }
        }
    }

    /// <summary>
    /// 清空数据
    /// </summary>
    public void Clear()
    {
        attributeUnits.Clear();
        Dirty();
    }


}
