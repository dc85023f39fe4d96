/*
 * A polygon block that caches its collider's points in world space and answers geometric queries
 * from them and from a list of corner transforms. It finds the corner nearest a point, the corner
 * nearest a ray's line, and the collider vertex nearest a line segment. Points are recomputed for
 * pendulum-tagged or dynamic blocks on each segment query, and on re-enable when no level
 * controller exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Block : MonoBehaviour
{
    public List<Transform> corners;
    public bool dynamic;

    private PolygonCollider2D _physics2D;
    private Vector2[] _points;
    private bool _isDisabled;

    public void Start()
	{
        _physics2D = GetComponent<PolygonCollider2D>();
        // Collider points are local to the object. They are converted once here, so later movement
        // is reflected only where FindNearToLineSegment or OnEnable recompute them.
        _points = _physics2D.points;
	    for (var i = 0; i < _points.Length; i++)
	    {
	        _points[i] = transform.TransformPoint(_points[i]);
	    }
	}

    public void OnEnable()
    {
        if (Assets.Scripts.QuadaLia.Instance.LevelController == null && _isDisabled)
        {
            _points = _physics2D.points;
            for (var i = 0; i < _points.Length; i++)
            {
                _points[i] = transform.TransformPoint(_points[i]);
            }
            _isDisabled = false;
        }
    }

    public void OnDisable()
    {
        _isDisabled = true;
    }

    public Vector2 FindNearCorner(Vector2 location)
    {
        var resultCorner = (Vector2)corners[0].position;
        // Zero stands for "no candidate yet", so a later corner replaces one at zero distance. An
        // empty corner list throws at corners[0].
        var smallestDifference = 0f;
        foreach (var corner in corners)
        {
            var cornerLocation = (Vector2) corner.position;
            float difference = Vector2.Distance(location, cornerLocation);
            if (smallestDifference == 0 || difference < smallestDifference)
            {
                smallestDifference = difference;
                resultCorner = (Vector2) corner.position;
            }
        }
        return resultCorner;
    }

    public Vector2 FindNearCorner2(Vector2 location, Vector2 rayOrigin, Vector2 rayDirection)
    {
        var resultCorner = (Vector2)corners[0].position;
        var smallestDifference = 0f;
        foreach (var corner in corners)
        {
            var cornerLocation = (Vector2)corner.position;

            // The vectors are widened to Vector3 with z = 0, so for a unit rayDirection the
            // magnitude is the perpendicular distance from the corner to the ray's line. For
            // example, direction (1,0), origin (0,0) and corner (3,2) give 2.
            var difference = Vector3.Cross(rayDirection, cornerLocation - rayOrigin).magnitude;
            if (smallestDifference == 0 || difference < smallestDifference)
            {
                smallestDifference = difference;
                resultCorner = (Vector2)corner.position;
            }
        }
        return resultCorner;
    }

    //x1, y1 belong to v
    //x2, y2 belong to w
    //x3, y3 belong to the point which we know location 
    public Vector2 FindNearToLineSegment(Vector2 v, Vector2 w)
    {
        if (gameObject.tag == "Pendulum" || dynamic)
        {
            _points = _physics2D.points;
            for (var i = 0; i < _points.Length; i++)
            {
                _points[i] = transform.TransformPoint(_points[i]);
            }
        }
        var resultCorner = _points[0];
        var smallestDifference = 0f;
        for (var i = 0; i < _points.Length; i++) {
            var p = _points[i];
            float distance = 0;
            // Worked case: v (0,0), w (4,0) and p (2,3) give l2 16, t = 8/16 = 0.5, projection
            // (2,0) and distance 3.
            var l2 = Mathf.Pow(Vector2.Distance(v, w), 2);  // i.e. |w-v|^2
            if (l2 == 0.0) {
                distance = Vector2.Distance(p, v);
            } // v == w case
            else
            {
                // Consider the line extending the segment, parameterized as v + t (w - v).
                // We find projection of point p onto the line. 
                // It falls where t = [(p-v) . (w-v)] / |w-v|^2
                // We clamp t from [0,1] to handle points outside the segment.
                var t = Vector2.Dot(p - v, w - v) / l2;
                if (t < 0) {
                    distance = Vector2.Distance(p, v);
                } // Beyond the 'v' end of the segment
                else if (t > 1)
                {
                    distance = Vector2.Distance(p, w);
                } // Beyond the 'w' end of the segment
                else
                {
                    var projection = v + t * (w - v);  // Projection falls on the segment
                    distance = Vector2.Distance(p, projection);
                }
            }

            // Vertices within 0.001 of the segment, such as its own endpoints, are skipped, so the
            // nearest other vertex wins. If every vertex is skipped, the first point is returned.
            if (Math.Abs(distance) < 0.001f)
                continue;

            if (smallestDifference == 0f || distance < smallestDifference)
            {
                smallestDifference = distance;
                resultCorner = _points[i];
            }
        }
        return resultCorner;
    }

    /// <summary>
    /// The z component of the cross product of p1 - p3 and p2 - p3: positive when p1, p2, p3 turn
    /// counter-clockwise, negative when clockwise, zero when collinear.
    /// </summary>
    public float sign(Vector2 p1, Vector2 p2, Vector2 p3)
    {
        return (p1.x - p3.x) * (p2.y - p3.y) - (p2.x - p3.x) * (p1.y - p3.y);
    }

    private bool PointInTriangle(Vector2 pt, Vector2 v1, Vector2 v2, Vector2 v3)
    {
        bool b1, b2, b3;

        b1 = sign(pt, v1, v2) < 0.0f;
        b2 = sign(pt, v2, v3) < 0.0f;
        b3 = sign(pt, v3, v1) < 0.0f;

        // The point counts as inside when all three edge tests agree. A point exactly on an edge
        // gives zero, which counts as not negative.
        return (b1 == b2) && (b2 == b3);
    }
}
