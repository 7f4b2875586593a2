/*
 * Every frame, draws debug rays from the object's position: its local axes, a level heading, a
 * horizontal side vector and a downward force direction that leans sideways once the roll passes
 * 33 degrees. normalizeAngle maps the Euler angles used in these checks into (-180, 180].
 */
using UnityEngine;

public class TestWheel : MonoBehaviour {

    void Update(){
        Debug.DrawRay(this.transform.position, this.transform.forward * 10, Color.blue);
        Debug.DrawRay(this.transform.position, this.transform.up * 10, Color.green);
        Debug.DrawRay(this.transform.position, this.transform.right * 10, Color.red);

        Vector3 desiredForceDirection = Vector3.down;

        // Exact float equality, so only a yaw normalizing to exactly 180 reverses the heading.
        int dirCoefficient = normalizeAngle(this.transform.rotation.eulerAngles.y) == 180 ? -1 : 1;

        Vector3 wheelDirection = this.transform.forward;
        wheelDirection.y = 0;
        wheelDirection = wheelDirection * dirCoefficient;

        // With Unity's left-handed cross product, heading (0,0,1) gives (-1,0,0).
        Vector3 wheelDirectionRight = Vector3.Cross(wheelDirection, Vector3.up);

        //if the wheel is spinned more than 33 degrees in Z axis, draw a slip Force
        if(Mathf.Abs(normalizeAngle(this.transform.rotation.eulerAngles.z)) > 33){
            if(Mathf.Abs(normalizeAngle(this.transform.rotation.eulerAngles.z)) < 180){
                // At roll 45 the sign is 1, so the ray is -up plus half of wheelDirectionRight.
                desiredForceDirection = -this.transform.up + -wheelDirectionRight * -Mathf.Sign(normalizeAngle(this.transform.rotation.eulerAngles.z)) * .5f;
            }
        }

        Debug.DrawRay(this.transform.position, desiredForceDirection * 15, Color.gray);

        Debug.DrawRay(this.transform.position, wheelDirection * 15, Color.cyan);
        Debug.DrawRay(this.transform.position, wheelDirectionRight * 15, Color.yellow);
    }

    float normalizeAngle(float angle){
        // For example, 270 becomes -90 and -180 becomes 180.
        float result = angle;
        while(result <= -180){
            result += 360;
        }

        while(result > 180){
            result -= 360;
        }

        return result;
    }
}
