/*
 * Shoots and maintains a grappling rope made of anchor objects that each carry a DistanceJoint2D.
 * CreateRealTime casts a ray up and to the right from the actor and places the first anchor at the
 * first hit that is not the actor. Each Update wraps the rope around a Block that cuts the segment
 * between the newest anchor and the actor, using AddChain. It unwraps with RemoveChain once the
 * actor can see the previous anchor again. A "Danger" object in the way raises CollideWithDanger.
 * The LineRenderer draws the actor and then every anchor, or a growing line toward the hit point
 * while the rope is still being shot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Controllers
{
    public class RopeController : MonoBehaviour
    {
        public GameObject Chain;
        /// <summary>
        /// While it is set, the first drawing frame of a new shot shortens the rope by 2 units and
        /// then clears the flag.
        /// </summary>
        [HideInInspector] public bool First = true;

        /// <summary>
        /// Index 0 is the newest anchor, the only one whose joint is connected to the actor. The
        /// last element is the first anchor placed by CreateRealTime.
        /// </summary>
        private readonly List<Transform> _chains = new List<Transform>();
        [HideInInspector] public Vector2 LastContactPoint;
        private Transform _actor;
        private Transform _lastChain;
        private LineRenderer _lineRenderer;
        private int _chainNumber;
        private Vector2 _lastPosition;
        /// <summary>
        /// Angle in degrees from the newest anchor toward the previous one. AddChain keeps it in 0
        /// to 360, while RemoveChain stores the raw Atan2 result of -180 to 180.
        /// </summary>
        private float _removeRotation;
        /// <summary>
        /// Set by AddChain during Update's wrap check and cleared at the start of each Update. This
        /// keeps a new anchor from being unwrapped in the frame that created it.
        /// </summary>
        private bool _chainAdded;
        /// <summary>
        /// True from CreateRealTime until the drawn line reaches the hit point. While it is true,
        /// further CreateRealTime calls place nothing.
        /// </summary>
        private bool _isCreating;
        private Vector3 _realTimeRopePos;
        private float _realTimeRopeLength;
        private Vector2 _curActorPos;
        private Vector2 _lastActorPos;
        private int _frameCount;
        private Vector3 _lastRemovedChainPos;
        /// <summary>
        /// Set when the first hit is tagged "Danger". CollideWithDanger is then raised once the
        /// drawn line reaches it.
        /// </summary>
        private bool _removeAfterCreate;

        public event Action CollideWithDanger;

        /// <summary>
        /// Returns the distance from the actor to the new anchor. It returns -1 when nothing but
        /// the actor is hit or a rope is already being shot.
        /// </summary>
        public float CreateRealTime(Transform actor)
        {
            var hits = Physics2D.RaycastAll(actor.position, new Vector2(1.0f, 2.0f));
            var distance = -1.0f;
            for (var i = 0; i < hits.Length; ++i)
            {
                if (actor.gameObject == hits[i].transform.gameObject)
                {
                    continue;
                }

                if (_isCreating == false)
                {
                    _isCreating = true;
                    _actor = actor;
                    _removeAfterCreate = hits[i].transform.tag == "Danger";
                    LastContactPoint = hits[i].point;
                    // The anchor sits 0.01 back on both axes from the hit point and is parented to
                    // the hit object, so it moves with that object.
                    var chainObject = Instantiate(Chain, hits[i].point - new Vector2(0.01f,0.01f), Quaternion.identity) as GameObject;
                    chainObject.transform.SetParent(hits[i].transform);
                    chainObject.GetComponent<Chain>().attachedGameObject = hits[i].transform;
                    _chains.Add(chainObject.transform);
                    distance = Vector2.Distance(actor.position, chainObject.transform.position);
                    chainObject.GetComponent<DistanceJoint2D>().connectedBody = actor.GetComponent<Rigidbody2D>();
                    chainObject.GetComponent<DistanceJoint2D>().distance = distance;
                    _chainNumber = 1;
                    _lastChain = chainObject.transform;
                    _realTimeRopePos = hits[i].point;
                    _realTimeRopeLength = 0f;
                    return distance;
                }
            }

            return distance;
        }

        /// <summary>
        /// Makes the new anchor the rope's pivot. It goes to the front of _chains, the old pivot's
        /// joint is disconnected, and the new joint takes the actor's current distance.
        /// </summary>
        public void AddChain(Vector2 position, Transform owenerTransform)
        {
            var chainObject = Instantiate(Chain, position, Quaternion.identity) as GameObject;
            _chainNumber++;
            chainObject.transform.SetParent(owenerTransform);
            chainObject.GetComponent<Chain>().attachedGameObject = owenerTransform;
            _chains.Insert(0, chainObject.transform);
            var distance = Vector2.Distance(_actor.position, chainObject.transform.position);
            _lastChain.GetComponent<DistanceJoint2D>().connectedBody = null;
            chainObject.GetComponent<DistanceJoint2D>().distance = distance;
            chainObject.GetComponent<DistanceJoint2D>().connectedBody = _actor.GetComponent<Rigidbody2D>();
            var direction = _lastChain.position - chainObject.transform.position;
            _removeRotation = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            if (_removeRotation < 0.0f)
            {
                _removeRotation += 360.0f;
            }
            _lastChain = chainObject.transform;
            // Records which way the actor was turning when the rope wrapped here.
            chainObject.GetComponent<Chain>().removeDirection = IsClockwise();
            _chainAdded = true;
        }

        public void RemoveChain()
        {
            // Needs at least two anchors, because _chains[0] is read after the removal. Update
            // calls this only when _chainNumber is above 1.
            _frameCount = 0;
            _chainNumber--;
            var removeObject = _chains[0].gameObject;
            _lastRemovedChainPos = removeObject.transform.position;
            _chains.RemoveAt(0);
            Destroy(removeObject);
            _lastChain = _chains[0];
            // The previous anchor becomes the pivot again, with its length set to the actor's
            // current distance.
            _lastChain.GetComponent<DistanceJoint2D>().connectedBody = _actor.GetComponent<Rigidbody2D>();
            var distance = Vector2.Distance(_actor.position, _lastChain.transform.position);
            _lastChain.GetComponent<DistanceJoint2D>().distance = distance;
            if (_chainNumber > 1)
            {
                var direction = _chains[1].position - _chains[0].position;
                _removeRotation = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            }
        }

        public void Remove()
        {
            // Destroys every anchor and resets the state, so the next CreateRealTime starts a
            // fresh rope.
            for (var i = 0; i < _chainNumber; ++i)
            {
                Destroy(_chains[i].gameObject);
            }

            _chainNumber = 0;
            _chains.Clear();
            _isCreating = false;
            _lastChain = null;
        }

        public void ChangeRopeDistance(float deltaDistance)
        {
            // A positive delta shortens the rope. This needs a current pivot.
            var distance = _lastChain.GetComponent<DistanceJoint2D>().distance - deltaDistance;
            _lastChain.GetComponent<DistanceJoint2D>().distance = distance;
        }

        public void SetRopeDistanceBetweenActor(Vector2 actorPos)
        {
            // Does nothing when there is no pivot.
            if (!_lastChain)
                return;

            _lastChain.GetComponent<DistanceJoint2D>().distance = Vector2.Distance(actorPos, _lastChain.transform.position);
        }

        /// <summary>
        /// Compares the quadrant of the direction from the actor to the pivot with the actor's
        /// movement since the last frame. For example, a pivot to the lower right with the actor
        /// moving up and to the right gives true. Any other combination, including a zero
        /// component, gives false.
        /// </summary>
        public bool IsClockwise()
        {
            var actorPositionOffset = (Vector2) _actor.position - _lastPosition;
            var ropeDirection = _lastChain.position - _actor.position;
            if (ropeDirection.x > 0.0f && ropeDirection.y < 0.0f && actorPositionOffset.x > 0.0f && actorPositionOffset.y > 0.0f)
            {
                return true;
            }
            if (ropeDirection.x < 0.0f && ropeDirection.y < 0.0f && actorPositionOffset.x > 0.0f && actorPositionOffset.y < 0.0f)
            {
                return true;
            }
            if (ropeDirection.x < 0.0f && ropeDirection.y > 0.0f && actorPositionOffset.x < 0.0f && actorPositionOffset.y < 0.0f)
            {
                return true;
            }
            if (ropeDirection.x > 0.0f && ropeDirection.y > 0.0f && actorPositionOffset.x < 0.0f && actorPositionOffset.y > 0.0f)
            {
                return true;
            }

            return false;
        }

        private void SplitRope(RaycastHit2D splitPoint)
        {
            // Asks the Block for the point nearest the segment from last frame's actor position to
            // the pivot.
            var point = splitPoint.transform.GetComponent<Block>().FindNearToLineSegment(_lastActorPos, _lastChain.position);
            var difA = (Vector2) _lastChain.position - splitPoint.point;
            var difB = (Vector2) _lastChain.position - point;
            // A new anchor is added only if both that point and the ray hit lie more than 0.05
            // from the current pivot. This avoids stacking anchors on the same spot.
            if (difA.magnitude > 0.05f && difB.magnitude > 0.05f)
            {
                AddChain(point, splitPoint.transform);
            }
        }

        /// <summary>
        /// Both this method and LastChain return the pivot, and both throw when the rope is empty.
        /// </summary>
        public Transform GetLastChain()
        {
            return _chains[0];
        }

        [HideInInspector]
        public Transform LastChain
        {
            get
            {
                return _chains[0];
            }
        }

        private void Start()
        {
            _lineRenderer = GetComponent<LineRenderer>();
            // A global Physics2D setting: every raycast in the game ignores trigger colliders from
            // this point on.
            Physics2D.queriesHitTriggers = false;
        }

        private void Update()
        {
            _frameCount++;
            transform.position = Vector3.zero;
            _chainAdded = false;
            if (_lineRenderer && _actor)
            {
                if (_lastChain)
                {
                    // Wrap check. If a ray from the pivot to the actor is blocked, the rope casts
                    // back from the actor and acts on the first hit that is not the actor and is
                    // either "Danger" or a Block.
                    Vector2 dif = _actor.position - _lastChain.position;
                    var distance = dif.magnitude;
                    var direction = dif / distance;
                    _curActorPos = _actor.position;
                    var isCollide = Physics2D.Raycast(_lastChain.position, direction, distance);
                    if (isCollide)
                    {
                        dif = _lastChain.position - _actor.position;
                        distance = dif.magnitude;
                        direction = dif / distance;
                        var splitPoints = Physics2D.RaycastAll(_actor.position, direction, distance);
                        for (var i = 0; i < splitPoints.Length; ++i )
                        {
                            if (splitPoints[i].transform.gameObject == _actor.gameObject)
                            {
                                continue;
                            }
                            if (splitPoints[i].transform.tag == "Danger")
                            {
                                if (CollideWithDanger != null)
                                {
                                    CollideWithDanger();
                                }
                                break;
                            }
                            if (splitPoints[i].transform.GetComponent<Block>() != null)
                            {
                                SplitRope(splitPoints[i]);
                                break;
                            }
                        }
                    }
                    // Keeps this frame's actor position, which SplitRope uses next frame as the
                    // segment's moving end.
                    _lastActorPos = _curActorPos;

                }
                // Unwrap check, skipped in any frame that added an anchor. It casts from the actor
                // to the previous anchor.
                if (_chainNumber > 1 && !_chainAdded)
                {
                    Vector2 dif = _chains[1].position - _actor.position;
                    var distance = dif.magnitude;
                    var direction = dif / distance;
                    var splitPoints = Physics2D.RaycastAll(_actor.position, direction, distance);
                    float distanceOfPointChain = 0.0f;
                    if (splitPoints.Length > 1)
                    {
                        distanceOfPointChain = (splitPoints[1].point - (Vector2) _chains[1].position).magnitude;
                    }

                    // A single hit, or a second hit within 0.05 of the previous anchor, counts as
                    // a clear line, and the pivot is removed.
                    if (splitPoints.Length == 1 || distanceOfPointChain < 0.05f)
                    {
                        RemoveChain();
                    }

                }

                _lineRenderer.SetPosition(0, _actor.position);
                if (_isCreating == false)
                {
                    // The actor takes vertex 0, followed by the anchors from newest to oldest.
                    _lineRenderer.SetVertexCount(_chainNumber + 1);
                    for (int i = 0; i < _chainNumber; ++i)
                        _lineRenderer.SetPosition(i + 1, _chains[i].position);
                }
                else
                {
                    _lineRenderer.SetVertexCount(2);
                    // The shot line grows by 75 units per unscaled second, so time scale does not
                    // slow it. A target 15 units away is reached after 0.2 s.
                    _realTimeRopeLength += Time.unscaledDeltaTime * 75.0f;
                    var toChainDir = (_realTimeRopePos - _actor.transform.position).normalized;
                    var distance = Vector3.Distance(_realTimeRopePos, _actor.transform.position);
                    if (_realTimeRopeLength > distance)
                    {
                        _isCreating = false;
                        _realTimeRopeLength = distance;
                        // The last element is the first anchor. Its sprite appears only once the
                        // line has reached it.
                        _chains[_chains.Count - 1].GetComponent<SpriteRenderer>().enabled = true;
                        if (_removeAfterCreate && CollideWithDanger != null)
                        {
                            CollideWithDanger();
                        }
                    }
                    Vector3 realPos = _actor.transform.position + toChainDir * _realTimeRopeLength;
                    _lineRenderer.SetPosition(1, realPos);
                    if (First)
                    {
                        ChangeRopeDistance(2.0f);
                        First = false;
                    }
                }
                // IsClockwise reads this as the actor's position in the previous frame.
                _lastPosition = _actor.position;
            }
        }
    }
}
