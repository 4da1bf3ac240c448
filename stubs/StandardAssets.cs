// Stand-ins for the Standard Assets scripts that Blindsight switches on and off (mouse look, character motor, first-person input): here they do nothing.
using UnityEngine;

public class MouseLook : MonoBehaviour {
}

public class CharacterMotor : MonoBehaviour {
}

public class FPSInputController : MonoBehaviour {
}
