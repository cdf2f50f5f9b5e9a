/*
 * Looks up skills in a CSV data table and turns the matching row into a Skill. The table is read
 * through CSVReader only on the first lookup and then kept for the rest of the run. Each row is a
 * dictionary keyed by column header, and both lookups return the first row whose ID or name
 * matches exactly.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public static class SkillInfo {

    public static System.Lazy<List<Dictionary<string, object>>> TextSkillData;
    private static string csvPath = "Data/SkillData";
        #region TSD as Lazy
        static SkillInfo() {
            // Deferred until Value is first read, so no file access happens at class load.
            TextSkillData = new System.Lazy<List<Dictionary<string, object>>>(() => {
                return CSVReader.Read(csvPath);
            });
        }
        #endregion
        
    public static Skill GetSkillInfoByID(string skillID) {
        var serialisedObjects = TextSkillData.Value;
        for (int i = 0; i < serialisedObjects.Count; i++)
        {
            if ((string)serialisedObjects[i]["ID"] == skillID)
            {
                return HydrateSkillObject(serialisedObjects[i]);
            }
        }

        // Reached only when no row matches; callers get an exception, never null.
        throw new Exception(string.Format("Couldn't deserialise skill \"{0}\"", skillID));
    }

    public static Skill GetSkillInfoByName(string skillName) {
        var serialisedObjects = TextSkillData.Value;
        for (int i = 0; i < serialisedObjects.Count; i++)
        {
            if ((string)serialisedObjects[i]["Skill Name"] == skillName)
            {
                return HydrateSkillObject(serialisedObjects[i]);
            }
        }

        throw new Exception("Couldn't deserialise skill");
    }

    private static Skill HydrateSkillObject(Dictionary<string, object> serialisedSkill) {
        Skill skill = new Skill();
        skill.Id = "";
        skill.Type = SkillType.noType;
        skill.AreaSize = 0;
        skill.Id = (string)serialisedSkill["ID"];
        skill.Name = (string)serialisedSkill["Skill Name"];
        // Enum.Parse throws if the cell text names no member, and each (int) cast requires the CSV
        // reader to have produced a boxed int for that column, otherwise the cast throws.
        skill.Type = (SkillType)Enum.Parse(typeof(SkillType), (string)serialisedSkill["Skill Type"]);
        skill.AreaType = (AreaType)Enum.Parse(typeof(AreaType), (string)serialisedSkill["Area Type"]);
        skill.AreaShape = (AreaShape)Enum.Parse(typeof(AreaShape), (string)serialisedSkill["Area Shape"]);
        skill.TargetType = (TargetType)Enum.Parse(typeof(TargetType), (string)serialisedSkill["Target Type"]);
        skill.AreaSize = (int)serialisedSkill["Area Size"];
        skill.OutputVariability = (int)serialisedSkill["Output Variability"];
        skill.Cost = (int)serialisedSkill["Skill Cost"];
        skill.Description = (string)serialisedSkill["Description"];
        skill.AreaMovement = (AreaMovement)Enum.Parse(typeof(AreaMovement), (string)serialisedSkill["Area Movement"]);
        return skill;
    }
}
