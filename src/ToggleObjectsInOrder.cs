/*
 * Shows the entries of Objects one at a time in array order. Each stays active for ActiveDuration
 * seconds, followed by a PassiveDuration gap, and the order wraps to the first entry after the
 * last.
 */
using UnityEngine;
using Events;

public class ToggleObjectsInOrder : MonoBehaviour
{
	public GameObject[]	Objects;
	
	public float		ActiveDuration=				1.0f;
	public float		PassiveDuration=			2.0f;
	
	private int		ObjIndex;
	
	private float	NextActivateTime;
	private float	NextDeactivateTime;
	
	void Start () 
	{
		for(int i=0; i<Objects.Length; i++)
		{
			if(Objects[i]!=null)
			{
				Objects[i].SetActive(false);
			}
		}
		
		ActivateNextObject();
	}
	
	
	// Update is called once per frame
	void Update ()
	{
		// A time of zero means that step is not scheduled. Each step clears its own timer and sets
		// the other.
		if(NextActivateTime>0.0f && NextActivateTime<Time.timeSinceLevelLoad)
		{
			ActivateNextObject();
		}
		
		if(NextDeactivateTime>0.0f && NextDeactivateTime<Time.timeSinceLevelLoad)
		{
			DeActivateObject();
		}
	}
	
	void ActivateNextObject()
	{
		// The index is wrapped here, at use, because DeActivateObject increments it past the end.
		if(Objects.Length<=ObjIndex)
		{
			ObjIndex=										0;
		}
		
		if(Objects!=null && Objects[ObjIndex]!=null)
		{
			Objects[ObjIndex].SetActive(true);
			
			NextDeactivateTime=								Time.timeSinceLevelLoad + ActiveDuration;
			NextActivateTime=								0.0f;
		}
	}
	
	void DeActivateObject()
	{
		if(Objects[ObjIndex]!=null)
		{
			Objects[ObjIndex].SetActive(false);
		}
		
		ObjIndex++;
		NextActivateTime=				Time.timeSinceLevelLoad + PassiveDuration;
		
		NextDeactivateTime=								0.0f;
	}
}
