/*
 * Projects a mouse click onto the rim of a circle of radius 56 around the child "point" and
 * stretches a UI line from that rim point toward the click. Awake caches the children by path
 * along with the point's world position. Update handles each left click in this transform's local
 * space, and GetAngle supplies the direction used both to place the rim marker and to rotate the
 * line.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

public class TestLine : MonoBehaviour
{
    GameObject circular;
    GameObject point;
    GameObject pointGetPos;
    GameObject getPoint;
    GameObject testpoint;

    Transform ClickPoint;
    Image line;

    Vector3 pointPos;

    void Awake()
    {
        circular = transform.Find("Image/circular").gameObject;
        point = transform.Find("Image/circular/point").gameObject;
        pointGetPos = transform.Find("Image/circular/pointGetPos").gameObject;
        testpoint = transform.Find("testpoint").gameObject;
        getPoint = transform.Find("getPoint").gameObject;
        line = transform.Find("line").GetComponent<Image>();
        // Captured once, so Update does not see later moves of point. z is cleared so that only
        // the XY plane counts.
        pointPos = point.transform.position;
        pointPos.z = 0;
    }

    /// <summary>
    /// Gives the angle at cen between the rays to first and second, in degrees from 0 to 180, from
    /// the dot product divided by the product of the lengths. For example, cen at the origin with
    /// first (1,0,0) and second (0,1,0) gives a dot of 0 and so 90 degrees. A zero-length ray
    /// divides by zero and yields NaN.
    /// </summary>
    public double Angle(Vector3 cen, Vector3 first, Vector3 second)
    {
        double π = 3.1415926535897;
        double v1x = (first.x - cen.x);
        double v1y = (first.y - cen.y);
        double v1z = (first.z - cen.z);
        double v2x = (second.x - cen.x);
        double v2y = (second.y - cen.y);
        double v2z = (second.z - cen.z);
        double v1v2 = (v1x * v2x) + (v1y * v2y) + (v1z * v2z);
        double v1Len = Math.Sqrt(v1x * v1x + v1y * v1y + v1z * v1z);
        double v2Len = Math.Sqrt(v2x * v2x + v2y * v2y + v2z * v2z);
        return Math.Acos((v1v2) / (v1Len * v2Len)) * 180 / π;
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            ////获取触摸点   
            Vector3 clickPos = Input.mousePosition;

            Vector3 clickWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(clickPos.x, clickPos.y, 0));

            // Both the click and the circle centre are moved into this transform's local space,
            // where radius is measured.
            Vector3 clickPoint = transform.InverseTransformPoint(clickWorldPos);
            Vector3 clickPos2 = transform.InverseTransformPoint(pointPos);
            clickPoint.z = 0;
            clickPos2.z = 0;
            Debug.Log("pointPos:" + pointPos);
            Debug.Log("Pos2:" + clickPos2);
            Debug.Log("localPosition:" + point.transform.localPosition);


            // A click on or inside the circle has no rim point to draw from, so it is ignored.
            if (Vector3.Distance(clickPoint, clickPos2) <= radius)
            {
                Debug.Log("出发点在圆内");
                return;
            }
            double angle = GetAngle(clickPos2, clickPoint);
            double db1 = angle / 180 * Math.PI;
            // Converts polar to an offset: at 45 degrees and radius 56, w and h are both about
            // 39.6.
            double h = radius * Math.Sin(db1);
            double w = radius * Math.Cos(db1);

            // pointGetPos and point share the parent circular, so adding the offset to point's
            // local position places the marker on the rim in that parent's space.
            pointGetPos.transform.localPosition = new Vector3(
            (float)(point.transform.localPosition.x + w),
            (float)(point.transform.localPosition.y + h), 0);
            getPoint.transform.position = pointGetPos.transform.position;
            line.transform.position = pointGetPos.transform.position;
            line.transform.localRotation = Quaternion.Euler(
                new Vector3(0, 0, (float)angle));
            // line is a direct child, so its local position and clickPoint are in the same space.
            // The distance becomes the line's width, with a height of 2.
            float len = Vector3.Distance(line.transform.localPosition, clickPoint);
            line.GetComponent<RectTransform>().sizeDelta = new Vector2(len, 2);
        }
    }

    /// <summary>
    /// Performs the same placement as Update but aimed at testpoint. angle2 and the Sin/Cos values
    /// only feed the logs.
    /// </summary>
    void GetPoint()
    {
        double angle = GetAngle(point.transform.position, testpoint.transform.position);
        double angle2 = 90 - angle;
        Debug.Log("db1:" + angle);
        Debug.Log("db2:" + angle2);
        double db1 = angle / 180 * Math.PI;
        double db2 = angle2 / 180 * Math.PI;
        Debug.Log("double-sin:" + db1);
        Debug.Log("double-cos:" + db2);
        Debug.Log("Sin:" + Math.Sin(db1));
        Debug.Log("Cos:" + Math.Cos(db2));
        double h = radius * Math.Sin(db1);
        double w = radius * Math.Cos(db1);

        Debug.Log("h:" + h + "--w:" + w);
        Debug.Log("j::" + h * h + "--w::" + w * w + "--l::" + radius * radius);
        Debug.Log("?:" + (h * h + w * w == radius * radius).ToString());

        pointGetPos.transform.localPosition = new Vector3(
            (float)(point.transform.localPosition.x + w),
            (float)(point.transform.localPosition.y + h), 0);
        getPoint.transform.position = pointGetPos.transform.position;
        line.transform.position = pointGetPos.transform.position;
        line.transform.localRotation = Quaternion.Euler(
            new Vector3(0, 0, (float)angle));

        Debug.Log(point.transform.localPosition.x + w + "--Y:" + point.transform.localPosition.y + h);

        Vector3 lastClick = transform.InverseTransformPoint(testpoint.transform.position);
        float len = Vector3.Distance(getPoint.transform.localPosition, lastClick);
        line.GetComponent<RectTransform>().sizeDelta = new Vector2(len, 2);
    }

    /// <summary>
    /// Returns the counterclockwise angle in degrees of target as seen from a, using only x and y.
    /// (1,1) gives 45, (1,-1) gives -45, (-1,-1) gives -135 and (-1,1) gives -225, so results can
    /// fall outside 0 to 360 while still pointing the usual way. Equal points return 360.
    /// </summary>
    public float GetAngle(Vector3 a, Vector3 target)
    {
        Vector3 vector3 = new Vector3(target.x, target.y, target.z);
        vector3.x -= a.x;
        vector3.y -= a.y;
        float tan = 0;
        if (vector3.x == 0 && vector3.y == 0)
        {
            return 360;
        }
        if (vector3.x > 0 && vector3.y > 0)
        {
            tan = 0;
        }
        else if (vector3.x > 0 && vector3.y == 0)
        {
            return 0;
        }
        else if (vector3.x > 0 && vector3.y < 0)
        {
            tan = 180;
        }
        else if (vector3.x == 0 && vector3.y < 0)
        {
            return -90;
        }
        else if (vector3.x < 0 && vector3.y < 0)
        {
            tan = -180;
        }
        else if (vector3.x < 0 && vector3.y == 0)
        {
            return 180;
        }
        else if (vector3.x < 0 && vector3.y > 0)
        {
            tan = 0;
        }
        // Atan(x/y) measures from the +y axis, and the quadrant offset, the wrap and the final 90
        // minus angle convert it to a measure from +x. With x at 0 and y positive no branch
        // matches, so angle becomes 360 and -270 is returned, which points straight up.
        float angle = Mathf.Atan(vector3.x / vector3.y) * Mathf.Rad2Deg + tan;
        if (angle < 1)
        {
            angle += 360;
        }
        if (angle > 360)
        {
            angle -= 360;
        }

        return -angle + 90;
    }

    double radius = 56;
}
