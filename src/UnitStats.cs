/*
 * Per-unit combat and movement numbers, serializable for Unity; defaults are 1 and no terrain
 * abilities, and the flags feed Pathfinding's movement costs.
 */
using UnityEngine;

[System.Serializable]
public class UnitStats {
    public int HP;
    public int SP;
    public int tileMovement;
    public int physicalAttack;
    public int physicalDefense;
    public int speed;
    public bool canCrossWater;
    public bool canCrossMountains;
    public bool canWade;
    public bool canFly;

    public UnitStats(){
      HP = 1;
      SP = 1;
      tileMovement = 1;
      physicalAttack = 1;
      physicalDefense = 1;
      speed = 1;
      canCrossWater = false;
      canCrossMountains = false;
      canWade = false;
      canFly = false;
    }

    public UnitStats Clone(){
      // Shallow copy; all fields are value types, so the clone is fully independent.
      return (UnitStats)this.MemberwiseClone();
    }
}
