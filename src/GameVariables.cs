/*
 * Holds game tuning values as static fields behind static properties, so any script reads them
 * through the class without an instance and every reader sees the same values. All are read-only
 * except sensitivity, whose setter changes it for every reader at once. Start does nothing.
 */
using UnityEngine;

/// <summary>
/// This scripts sets various variables. (Does not use all of them, just those required for SPlayer and CloakWeapon)
/// If a variable is actually used from another Script is Variabel the only hint.
/// Variables are self-explanatory.
/// </summary>
public class GameVariables : MonoBehaviour
{
	void Start ()
	{
}


	//setter and getter methods for the used game variables.
	private static float _minimumX = -360f;
	/// <summary>
	/// Static initializers run once when the class is first used, so these values hold until the
	/// game restarts.
	/// </summary>
	public static float minimumX {
		get {
			return _minimumX;
		}
	}

	private static float _maximumX = 360f;
	public static float maximumX {
		get {
			return _maximumX;
		}
	}

	private static float _minimumY = -60f;
	public static float minimumY {
		get {
			return _minimumY;
		}
	}

	private static float _maximumY = 60f;
	public static float maximumY {
		get {
			return _maximumY;
		}
	}

	/// <summary>
	/// The only writable value; a change persists across scene loads, because static fields are not
	/// reset with the scene.
	/// </summary>
	private static float _sensitivity = 6f;
	public static float sensitivity {
		get {
			return _sensitivity;
		}
		set {
			_sensitivity = value;
		}
	}

	private static float _normalSpeed = 5f;
	public static float normalSpeed {
		get {
			return _normalSpeed;
		}
	}
	
	private static float _speedDivisor = 10f;
	public static float speedDivisor {
		get {
			return _speedDivisor;
		}
	}

	private static float _reaccelerationRate = 4f;
	public static float reaccelerationRate {
		get {
			return _reaccelerationRate;
		}
	}

	private static float _crouchSpeed = 2.5f;
	public static float crouchSpeed {
		get {
			return _crouchSpeed;
		}
	}

	private static float _lightUpSpeed = 5.0f;
	public static float lightUpSpeed {
		get {
			return _lightUpSpeed;
		}
	}

	private static float _lightDownSpeed = 1.0f;
	public static float lightDownSpeed {
		get {
			return _lightDownSpeed;
		}
	}

	private static float _maxLightIntensity = 1.0f;
	public static float maxLightIntensity {
		get {
			return _maxLightIntensity;
		}
	}

	private static float _maxLightRange = 10.0f;
	public static float maxLightRange {
		get {
			return _maxLightRange;
		}
	}

	private static float _cloakDuration = 5.0f;
	public static float cloakDuration {
		get {
			return _cloakDuration;
		}
	}

	private static float _maxFogValue = 0.1f;
	public static float maxFogValue {
		get {
			return _maxFogValue;
		}
	}

	private static float _fogFadeSpeed = 0.5f;
	public static float fogFadeSpeed {
		get {
			return _fogFadeSpeed;
		}
	}
	/// <summary>
	/// Has no initializer, so it stays at the default of 0.
	/// </summary>
	private static float _railgunCooldownTime;
	public static float railgunCooldownTime {
		get {
			return _railgunCooldownTime;
		}
	}

	private static float _railgunChargeRate = 0.01f;
	public static float railgunChargeRate {
		get {
			return _railgunChargeRate;
		}
	}
	private static float _railgunDischargeRate = 5.0f;
	public static float railgunDischargeRate {
		get {
			return _railgunDischargeRate;
		}
	}
}
