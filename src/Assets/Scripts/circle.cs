/*
 * Start spawns copies of circleModel evenly around a circle of radius r centred on the model, each
 * turned to face that centre.
 */
using UnityEngine;

public class circle : MonoBehaviour
{
    public GameObject circleModel;
    public int changeAngle;
    // Use this for initialization
    void Start()
    {
        // Uses integer division: changeAngle 30 gives 12 copies, 7 gives 51 copies with a gap, and
        // 0 throws.
        count = 360 / changeAngle;
        for (int i = 0; i < count; i++)
        {
            Vector3 origin = circleModel.transform.position;
            GameObject RealPoint = Instantiate(circleModel);
            float angle = _angle / 180 * Mathf.PI;
            float x = origin.x + r * Mathf.Cos(angle);
            float y = origin.y + r * Mathf.Sin(angle);
            RealPoint.transform.position = new Vector3(x, y, 0);
            RealPoint.transform.LookAt(origin);
            _angle += changeAngle;
        }
    }

    private int count;
    private float _angle;
    public float r = 5;
}
