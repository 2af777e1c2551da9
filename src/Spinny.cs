/*
 * Describes the zones of a prize wheel: each SpinWheelData covers an angle range with a base
 * value, which is raised by one once the 4x wheel is bought. SpinWheelThresholds holds speed and
 * time bounds, and SpinWheel itself is an empty obsolete component.
 */
using UnityEngine;
using I2.Loc;
using System;

[System.Obsolete("Use PressureGauge instead")]
public class SpinWheel : MonoBehaviour {
}

[System.Serializable]
public class SpinWheelData {
	public float minAngle;
	public float maxAngle;
	public int value;

	/// <summary>
	/// When minAngle &gt; maxAngle, the zone wraps past 0: with 350 and 10, both 355 and 5 are
	/// inside, and 180 is not.
	/// </summary>
	public bool InZone(float z) {
		if(minAngle > maxAngle) {
			return z >= minAngle || z <= maxAngle;
		} else {
			return z >= minAngle && z <= maxAngle;
		}
	}

	public float GetMiddleOfZone() {
		if(minAngle > maxAngle) {
			// A zone that wraps past 0 reports 360 rather than an averaged angle.
			return 360;
		}

		float middle = (minAngle + maxAngle) / 2;
		return middle;
	}

    public int GetRealValue() {
        int newValue = value;
        if(ClickerGameController.Instance.HasBought4xWheel) newValue++;
        return newValue;
    }

    /// <summary>
    /// Both branches reduce to value == 4, so the result is the same whether or not the upgrade is
    /// bought.
    /// </summary>
    public bool ShouldPlayGingle() {
        bool hasWon = false;
        if(ClickerGameController.Instance.HasBought4xWheel && value + 1 == 5) {
            hasWon = true;
        }
        if(!ClickerGameController.Instance.HasBought4xWheel && value == 4) {
            hasWon = true;
        }
        return hasWon;
    }
}
[System.Serializable]
public class SpinWheelThresholds {
	public float minSpeed;
	public float maxSpeed;
	public float minTime;
	public float maxTimer;
}
