/*
 * Gives an enemy's shield a sparks effect for bullet hits and a one-off fall when it is knocked
 * loose. Awake spawns the sparks and disables the component, so Update runs only after
 * DetachAndFlyAway supplies a velocity. The shield then falls and spins in world space until it
 * drops below the player, when it goes back under its first parent, inactive.
 */
using UnityEngine;

public class EnemyShield : MonoBehaviour {
  private readonly Vector3 FlyGravity = new Vector3(0f, -9.8f, 0f);
  private const float MaxRotationSpeed = 360f;

  [SerializeField] private GameObject BulletSparksPrefab;
  [SerializeField] private Transform BulletSparksLocator;

  private Vector3 FlyVelocity;
  private Vector3 SpinVelocity;
  private Transform OriginalParentTrans;
  private ParticleSystem BulletSparksPFX;

  private float RndSpinSpeed() {
    return Random.Range(-MaxRotationSpeed, MaxRotationSpeed);
  }

  public void PlayBulletSparksPFX() {
    BulletSparksPFX.Play();
  }

  /// <summary>
  /// The first parent is saved here so Update can put the shield back under it.
  /// </summary>
  void Awake() {
    OriginalParentTrans = transform.parent;
    var sparksObj = Instantiate(BulletSparksPrefab);
    sparksObj.transform.parent = BulletSparksLocator;
    sparksObj.transform.localEulerAngles = sparksObj.transform.localPosition = Vector3.zero;
    BulletSparksPFX = sparksObj.GetComponent<ParticleSystem>();
    enabled = false;
  }

  public void DetachAndFlyAway(Vector3 flyVelocity) {
    transform.parent = LevelManager.Instance.transform;
    FlyVelocity = flyVelocity;
    // Each axis spins at a random rate between -360 and 360 degrees per second.
    SpinVelocity = new Vector3(RndSpinSpeed(), RndSpinSpeed(), RndSpinSpeed());
    enabled = true;
  }

  private void Update() {
    // Velocity takes gravity before it moves the shield, so each frame's step already includes
    // that frame's fall.
    FlyVelocity += FlyGravity * Time.deltaTime;
    transform.position += FlyVelocity * Time.deltaTime;
    transform.eulerAngles += SpinVelocity * Time.deltaTime;

    if (transform.position.y < Player.Instance.MyTrans.position.y) {
      transform.parent = OriginalParentTrans;
      gameObject.SetActive(false);
    }
  }
}
