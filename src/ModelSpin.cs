/*
 * Spins this object from single-finger drags. Each Update reads the one touch, turns the finger's
 * movement since the last frame into per-axis speeds, rotates in world space, and shrinks the
 * speeds every frame so the spin coasts after release until both speeds are small.
 */
using UnityEngine;

public class ModelSpin : MonoBehaviour {
	Vector2 lastTouchPos;
	int staticTouchCount;
	float rotationSpeedX;
	float rotationSpeedY;
	bool touchSpinActive;

	public float rotationRate = .2f;
	float rotationDampening = .95f;

	void Update () {
		//detect touch/mouse input
		if(Input.touchCount == 1){
			Touch touch = Input.touches[0];
			touchSpinActive = true;

			if(touch.phase == TouchPhase.Moved){
				staticTouchCount = 0;

				//determine the direction and speed of travel
				rotationSpeedX = (touch.position.x - lastTouchPos.x) * rotationRate;
				rotationSpeedY = (touch.position.y - lastTouchPos.y) * rotationRate;

				//update
				lastTouchPos.x = touch.position.x;
				lastTouchPos.y = touch.position.y;
			}
			else if(touch.phase == TouchPhase.Began){
			 lastTouchPos.x = touch.position.x;
				lastTouchPos.y = touch.position.y;			
			}
			else if(touch.phase == TouchPhase.Stationary){
				// Two stationary frames in a row stop the spin, so holding the finger still halts
				// it.
				staticTouchCount += 1;
				if(staticTouchCount > 1){
					touchSpinActive = false;
				}
			}
			else if(touch.phase == TouchPhase.Ended && staticTouchCount > 0){
				// Reached only if the finger rested before lifting; lifting straight out of a drag
				// leaves the spin coasting.
				staticTouchCount = 0;
				touchSpinActive = false;
			}

		}//end if
		
		//perform rotation
		if(touchSpinActive){
			// Vertical drag turns about the world X axis and horizontal drag about the Y axis.
			transform.Rotate(rotationSpeedY, rotationSpeedX, 0.0f, Space.World);
			
			//dampening
			rotationSpeedX *= rotationDampening;
			rotationSpeedY *= rotationDampening;
			// Both squared speeds must fall under .05, about .22 per frame each; a speed of 1
			// drops below that after 30 frames at .95.
			if(rotationSpeedX*rotationSpeedX < .05 && rotationSpeedY*rotationSpeedY < .05){
				touchSpinActive = false;
			}
		}
	}//end update
}
