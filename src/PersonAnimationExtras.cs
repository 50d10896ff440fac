using UnityEngine;

public class PersonAnimationExtras : MonoBehaviour
{
    private Person person;
    public GameObject[] animateObject;
    public Vector3 rotationAngles = Vector3.zero;
    public float timeMultiplier = 1f;
    /// <summary>
    /// Rest-pose local rotations captured once in Awake; each frame's swing is added to these, so
    /// offsets never accumulate.
    /// </summary>
    private Vector3[] eulerAnglesFixed;
    private float time;

    private void Awake()
    {
        this.TryGetComponent<Person>(out person);
        eulerAnglesFixed = new Vector3[animateObject.Length];
        for(int i=0; i<eulerAnglesFixed.Length; i++)
        {
            eulerAnglesFixed[i] = animateObject[i].transform.localEulerAngles;
        }
    }
    private void LateUpdate()
    {
        bool event_ = false;
        if(person.IsCrouchActive || !person.IsActiveInPlay)
        {
            event_ = true;
        }
        else if(!person.audioSource[0].isPlaying)//not talking
        {
            person.NewEventMove(2);
        }
        // Time ping-pongs between 0 and 1: hitting 1 makes timeMultiplier negative and hitting 0
        // makes it positive, e.g. 1.02 clamps to 1 and the multiplier 1 becomes -1.
        time += Time.deltaTime * timeMultiplier;
        // While crouching or out of play, time is held at 0, keeping every object at its rest
        // pose.
        if(event_)
            time = 0f;
        else if(time >= 1)
        {
            time = 1;
            Negate(true);
        }
        else if(time <= 0)
        {
            time = 0;
            Negate();
        }
        for(int i=0; i<animateObject.Length; i++)
        {
            float timeDirection = time;
            // The second object swings opposite on y and z, while x uses the unmirrored time for
            // all objects.
            if(i==1) timeDirection = -timeDirection;
            animateObject[i].transform.localEulerAngles = eulerAnglesFixed[i];
            animateObject[i].transform.localEulerAngles = new Vector3(animateObject[i].transform.localEulerAngles.x + rotationAngles.x * time, animateObject[i].transform.localEulerAngles.y + rotationAngles.y * timeDirection, animateObject[i].transform.localEulerAngles.z + rotationAngles.z * timeDirection);
        }
    }
    private void Negate(bool negate = false)
    {
        // Flips the sign only when needed, so repeated calls at the same bound leave the direction
        // unchanged.
        if((!negate && timeMultiplier<0) || negate && timeMultiplier>0) timeMultiplier = -timeMultiplier;
    }
}
