using UnityEngine;
/// <summary>
/// Every member here is static and empty, so this class adds no behaviour; it only lists callback
/// names grouped by category.
/// </summary>
public class FuntionTip : MonoBehaviour
{
  // Awake Reset FUNCTION CALLBACK MESSAGES
  public static void Awake() { }
  
  public static void Reset() { }

  /*********************************************************/
  // Update FUNCTION CALLBACK MESSAGES
  public static void Start() { }
  
  public static void FixedUpdate() { }
  
  public static void Update() { }
  
  public static void LateUpdate() { }

  /*********************************************************/
  // Trigger FUNCTION CALLBACK MESSAGES
  // The trigger has to be done at least 1 object attached to the Collider.
  public static void OnTriggerEnter() { }
  
  public static void OnTriggerExit() { }
  
  public static void OnTriggerStay() { }

  /*********************************************************/
  // Controller FUNCTION CALLBACK MESSAGES
  /* CharactorController */
  public static void OnControllerColliderHit() { }
  
  /*********************************************************/
  // System FUNCTION CALLBACK MESSAGES
  /* breaks between the two objects attached to the FixedJoint accessory.*/
  public static void OnJointBreak() { }
  
  public static void OnParticleCollision() { }
  
  /*********************************************************/
  // Collision FUNCTION CALLBACK MESSAGES
  public static void OnCollisionEnter() { }
  
  public static void OnCollisionStay() { }
  
  public static void OnCollisionExit() { }
  
  /*********************************************************/
  // Mouse FUNCTION CALLBACK MESSAGES
  // At least the object attached to this script must have a Collider.
  
  public static void OnMouseEnter() { }
  
  public static void OnMouseOver() { }
  
  public static void OnMouseExit() { }
  
  public static void OnMouseDown() { }
  
  public static void OnMouseUp() { }
  
  public static void OnMouseDrag() { }
  
  public static void OnMouseUpAsButton() { }
  
  /*********************************************************/
  // GUI FUNCTION CALLBACK MESSAGES

  /* Display OnGUI */
  public static void OnGUI() { }
  
  /*********************************************************/
  // Edit FUNCTION CALLBACK MESSAGES
  /* Editing on a problem or not, calls the function of at least some of it is not.*/
  public static void OnDrawGizmos() { }
  
  public static void OnDrawGizmosSelected() { }
  
  /*********************************************************/
  // Rendering FUNCTION CALLBACK MESSAGES
  // attached to Camera rendering CALLBACK function.

  public static void OnPreCull() { }
  
  public static void OnPreRender() { }
  
  /*Rendering Completion*/
  public static void OnPostRender() { }
  
  public static void OnRenderObject() { }
  
  /* Whether visible camera called */
  public static void OnWillRenderObject() { }
  
  /* In addition to the effect of the picture. */
  public static void OnRenderImage() { }
  
  public static void OnBecameVisible() { }
  
  public static void OnBecameInvisible() { }

  /*********************************************************/
  // Application FUNCTION CALLBACK MESSAGES
  /* FUNCTION calls the CALLBACK object belongs.*/
  public static void OnEnable() { }
  
  public static void OnDisable() { }
  
  public static void OnDestroy() { }
  
  public static void OnLevelWasLoaded() { }
  
  public static void OnApplicationPause() { }

  public static void OnApplicationFocus() { }

  // When you exit the game, the last attached objects called CALLBACK function
  public static void OnApplicationQuit() { }

  /*********************************************************/
  // Network FUNCTION CALLBACK MESSAGES
  // Unity network game programming, but also relatively new. 

  // Initiate the Server Program: 
  //    Pre-loading data, and so on
  public static void OnPlayerConnected() { }
  
  public static void OnServerInitialized() { }

  // Linked to the Server: 
  //     Client call, connection shutdown
  public static void OnConnectedToServer() { }
  
  public static void OnPlayerDisconnected() { }
  
  public static void OnDisconnectedFromServer() { }
  
  public static void OnFailedToConnect() { }

  // Linked to the Server: 
  //     Main call
  public static void OnFailedToConnectToMasterServer() { }
  
  public static void OnMasterServerEvent() { }

  // Network instantiate and network observed
  public static void OnNetworkInstantiate() { }
  
  public static void OnSerializeNetworkView() { }

  /*********************************************************/
  // Animator FUNCTION CALLBACK MESSAGES

  public static void OnAnimatorMove() { }
  
  public static void OnAnimatorIK() { }

  /*********************************************************/
  // Audio FUNCTION CALLBACK MESSAGES

  public static void OnAudioFilterRead() { }
}
