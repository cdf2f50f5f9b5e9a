/*
 * Holds a unit's stats and its timed modifiers. Awake grants movement flags from the unit's
 * classes and then snapshots Stats into initialStats, the values that buffs are later undone
 * against. A buff scales one int field of Stats, chosen by name through reflection, and is stored
 * as a multiplier and a turn count; propaganda effects store only a turn count. The two Update
 * methods take one turn off every entry and remove entries that reach zero. GameLog is looked up
 * in Start, so the logging methods need Start to have run.
 */
using System;
using UnityEngine;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;

public class UnitAttributes : MonoBehaviour, IUnitAttributes 
{
    private UnitStats initialStats = new UnitStats();
    public UnitStats InitialStats 
    {
        get {
            return initialStats;
        }
    }

    public Dictionary<string, float[]> AppliedBuffs;
    public Dictionary<string, int> WarstreamingEffects;


    public UnitStats Stats;
    public List<string> Classes;
    public List<string> Skills;
    public GameLog GameLog;

    void Awake()
    {
        // The following method must be called before the following code
        ApplyClassEffectsToStats(Classes);
        // Taken after the class flags are set, so those flags survive a buff being removed.
        SaveInitialStats(Stats);

        GetUnitAttributes();
    }

    void Start()
    {
        GameLog = GameObject.Find("GameLog").GetComponent<GameLog>();
    }

    public UnitAttributes()
    {
        Skills = new List<string>(); 
        AppliedBuffs = new Dictionary<string, float[]>();
        WarstreamingEffects = new Dictionary<string, int>();        
    }

    public void SaveInitialStats(UnitStats stats)
    {
        initialStats = stats.Clone();
    }

    public void ApplyClassEffectsToStats(List<string> classes)
    {
        // The test is "Light".Contains(class), so a class matches when it is a substring of the
        // word: "Light" or "Lig" matches, "LightInfantry" does not.
        if(classes.Any("Light".Contains))
        {
            Stats.canWade = true;
        }

        if(classes.Any("Flying".Contains))
        {
            Stats.canCrossWater = true;
            Stats.canFly = true;
        }

        if(classes.Any("Maritime".Contains))
        {
            Stats.canCrossWater = true;
        }
    }

    public List<string> GetUnitAttributes()
    {
        return typeof(UnitStats).GetFields().Select(field => field.Name).ToList();
    }

    public void UpdateBuffStatus()
    {
        List<string> expiredBuffsList = new List<string>();
        // Decrementing inside the array leaves the dictionary itself unchanged, so enumeration is
        // not disturbed, and removals wait until after the loop; only an exact zero expires a
        // buff, so one added with duration 0 drops to -1 and stays.
        foreach (var buff in AppliedBuffs)
        {
            buff.Value[1]--;
            if (buff.Value[1] == 0)
            {
                expiredBuffsList.Add(buff.Key);
            }
        }

        if (expiredBuffsList.Count >= 1)
        {
            expiredBuffsList.ForEach(name =>
            {
                RemoveBuff(name);
            });
        }
    }


    public void ApplyBuff(string name, float multiplier, int duration)
    {
        BuffStat(name, multiplier);

        // Re-applying an active buff scales the already-buffed stat again and replaces the stored
        // multiplier and duration.
        if (!AppliedBuffs.ContainsKey(name))
        {
            AppliedBuffs.Add(name, new float[] { multiplier, duration });
        }
        else
        {
            AppliedBuffs[name] = new float[] { multiplier, duration };
        }
        GameLog.LogEvent(string.Format("Applied Buff {0} {1}% for {2} turns!", name, (multiplier * 100).ToString(), duration.ToString()));
    }

    public void RemoveBuff(string name)
    {
        // The stat goes back to its Awake snapshot value, discarding any other change made to it
        // since.
        int resetValue = ResetStat(name);
        SetStat(name, resetValue);

        if (AppliedBuffs.ContainsKey(name))
        {
            ResetStat(name);
            AppliedBuffs.Remove(name);
        }
    }

    // Buff stat by percentage
    public void BuffStat(string stat_name, float multiplier)
    {

        FieldInfo field = typeof(UnitStats).GetField(stat_name, BindingFlags.Instance |
                 BindingFlags.Public);

        // The boxed value is unboxed as int, so only int fields work; e.g. value 10 with
        // multiplier 1.2 gives 12, while value 3 gives floor(3.6) = 3, equal to the old value, and
        // is bumped to 4.
        int value = (int)field.GetValue(this.Stats);
        int result = (int)Mathf.Floor(value * multiplier);

        if (value == result)
            result++;

        field.SetValue(Stats, result);
    }

    public int ResetStat(string stat_name)
    {
        FieldInfo field = typeof(UnitStats).GetField(stat_name, BindingFlags.Instance |
                 BindingFlags.Public);

        return (int)field.GetValue(initialStats);
    }

    public void SetStat(string stat_name, float value)
    {
        FieldInfo field = typeof(UnitStats).GetField(stat_name, BindingFlags.Instance |
                BindingFlags.Public);

        int originalValue = (int)field.GetValue(initialStats);

        field.SetValue(Stats, originalValue);
    }    


    public void AddPropagandaEffect(string effect, int duration)
    {
        if (WarstreamingEffects.ContainsKey(effect))
        {
            // Re-adding an active effect extends it: 2 turns left plus 3 gives 5.
            WarstreamingEffects[effect] = (WarstreamingEffects[effect] + duration);
        }
        else
        {
            WarstreamingEffects.Add(effect, duration);
        }
        GameLog.LogEvent(string.Format("Applied Propaganda Effect {0} for {1} turns!", effect, duration.ToString()));        
    }

    public void RemovePropagandaEffect(string effect)
    {
        WarstreamingEffects.Remove(effect);
    }

    public void UpdatePropagandaEffects()
    {
        List<string> expiredEffectsList = new List<string>();
        // Keys are copied to a list first, so the values are written while a separate list is
        // enumerated rather than the dictionary.
        foreach (var effect in WarstreamingEffects.Keys.ToList())
        {
            WarstreamingEffects[effect] -= 1;
            if (WarstreamingEffects[effect] == 0)
            {
                expiredEffectsList.Add(effect);
            }
        }

        if (expiredEffectsList.Count >= 1)
        {
            expiredEffectsList.ForEach(name =>
            {
                RemovePropagandaEffect(name);
            });
        }
    }

    public List<string> GetPropagandaEffects()
    {
        return WarstreamingEffects.Keys.ToList();
    }

    public int RecoverSkillPoints()
    {
        float percentageToRecover = 0.35f;
        // E.g. initial SP 10 gives floor(3.5) = 3; at current SP 8 the sum would pass 10, so SP is
        // set to 10 and 2 is returned, while current SP 4 becomes 7 and 3 is returned.
        int spToRecover = (int)Math.Floor(InitialStats.SP * percentageToRecover);

        if (spToRecover + Stats.SP >= InitialStats.SP)
        {
            int spRecovered = InitialStats.SP - Stats.SP;
            Stats.SP = InitialStats.SP;
            return spRecovered;
        }
        else
        {
            Stats.SP += spToRecover;
            return spToRecover;
        }
    }
}
