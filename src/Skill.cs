/*
 * Plain data record for one skill, filled from a CSV row by SkillInfo; the parameterless
 * constructor leaves every field at its default.
 */
using System;
using UnityEngine;

public class Skill {
    public string Id;
    public string Name;
    public int AreaSize;
    public SkillType Type;
    public AreaType AreaType;
    public AreaShape AreaShape;
    public TargetType TargetType;
    public AreaMovement AreaMovement;
    public int OutputVariability;
    public int Cost;
    public string Description;

    public Skill() {

    }
}
