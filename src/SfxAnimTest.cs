/*
 * Lets a tester step through a list of prefabs and their Spine animations with the numeric keypad:
 * 7 and 9 move to the previous or next prefab, 8 respawns the current one, and 4 and 6 step
 * through animations. Each spawn destroys the previous copy and instantiates the chosen prefab
 * under this object. It then disables the copy's behaviour tree and fills animations from its
 * skeleton data. An animation is played by posting AnimationChanging to the subject's Entity. The
 * Entity's "Complete" animation events come back through OnEntityEvent, and OnGUI lists the names
 * with the current one marked.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;

public class SfxAnimTest : MonoBehaviour
{
    public int currentIndex;
    public List<GameObject> testSubjects;

    public GameObject currentSubject;
    public Entity currentSubjectEntity;

    public List<string> animations;

    public int currentAnimIndex;
    private void Start()
    {
        // Starting at -1 makes the first Keypad9 press spawn index 0, while a first Keypad8 press
        // wraps to the last subject.
        currentIndex = -1;
    }

    [ContextMenu("Sort")]
    private void Sort()
    {
        // Run from the component's context menu, this orders subjects by GameObject name with
        // string.CompareTo, and the keypad steps follow that order.
        testSubjects.Sort((x, y) => x.name.CompareTo(y.name));
    }
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Keypad8))
        {
            if (currentSubject != null)
            {
                // Unity's Destroy takes effect at the end of the frame, and the Entity's OnDestroy
                // then clears its handler list, OnEntityEvent included.
                Destroy(currentSubject);
            }

            SpawnSubject();
        }

        if (Input.GetKeyUp(KeyCode.Keypad9))
        {
            if (currentSubject != null)
            {
                Destroy(currentSubject);
            }

            ++currentIndex;
            SpawnSubject();
        }
        
        if (Input.GetKeyUp(KeyCode.Keypad7))
        {
            if (currentSubject != null)
            {
                Destroy(currentSubject);
            }

            --currentIndex;
            SpawnSubject();
        }



        if (Input.GetKeyUp(KeyCode.Keypad4))
        {
            --currentAnimIndex;
            SetAnimation();
        }

        if (Input.GetKeyUp(KeyCode.Keypad6))
        {
            ++currentAnimIndex;
            SetAnimation();
        }
    }

    void SpawnSubject()
    {
        // In C# the result of % keeps the sign of the dividend, so with 5 subjects -1 % 5 is -1
        // and the next check wraps it to 4. An empty testSubjects list makes this line throw
        // DivideByZeroException.
        currentIndex %= testSubjects.Count;

        if (currentIndex < 0)
        {
            currentIndex = testSubjects.Count - 1;
        }

        if (currentIndex >= testSubjects.Count)
        {
            currentIndex = 0;
        }

        var go = testSubjects[currentIndex];
        // A null slot spawns nothing and leaves currentSubject on the destroyed copy, which
        // Unity's overloaded null check in SetAnimation then treats as null.
        if (go != null)
        {
            currentSubject = Instantiate(go, Vector3.zero, Quaternion.identity, transform);

            SetupForTest(currentSubject);
        }
    }

    private void SetupForTest(GameObject go)
    {
        if (go == null)
            return;
        
        var bt = go.GetComponent<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>();
        if (bt)
        {
            bt.enabled = false;
        }

        // The list is cleared before the SkeletonAnimation check, so a subject without one shows
        // an empty list.
        animations.Clear();

        var sa = go.GetComponentInChildren<SkeletonAnimation>();
        if (!sa)
            return;

        foreach (var animation in sa.Skeleton.Data.Animations)
        {
            animations.Add(animation.Name);
        }

        currentAnimIndex = 0;

        // The Entity is read from the object that holds the SkeletonAnimation, not from the prefab
        // root.
        currentSubjectEntity = sa.GetComponent<Entity>();
        currentSubjectEntity.RegisterForEvents(OnEntityEvent);
        
        SetAnimation();
    }


    void SetAnimation()
    {
        if (currentSubject == null)
            return;

        if (currentSubjectEntity == null)
        {
            var skeletonAnimation = currentSubject.GetComponentInChildren<SkeletonAnimation>();

            if (skeletonAnimation == null)
                return;

            currentSubjectEntity = skeletonAnimation.GetComponent<Entity>();
        }

        if (animations.Count == 0)
            return;

        // This uses the same wrap as SpawnSubject: with 4 animations, Keypad4 from index 0 gives
        // -1, which wraps to 3.
        currentAnimIndex %= animations.Count;

        if (currentAnimIndex < 0)
        {
            currentAnimIndex = animations.Count - 1;
        }

        if (currentAnimIndex >= animations.Count)
        {
            currentAnimIndex = 0;
        }

        var animName = animations[currentAnimIndex];

        // Event AnimationChanging carries the animation change; Loop is true, but AnimationEvent "Complete" still advances
        // the list.
        currentSubjectEntity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs() {AnimationName = animName, Loop = true});
    }

    void OnGUI()
    {
        if (currentSubject)
        {
            GUI.Label(new Rect(10,10, 200, 20), currentSubject.name);
        }
        
        for (int i = 0; i < animations.Count; i++)
        {
            var animName = animations[i];
            if (i == currentAnimIndex)
            {
                animName = ">>" + animName + "<<";
            }
            else
            {
                animName = "  " + animName + "  ";
            }

            // Rows are 30 pixels apart from y 40, below the subject name drawn at y 10, and the
            // two-space padding matches the width of the >> << markers.
            GUI.Label(new Rect(10,40 + i * 30, 200, 20), animName);
        }
    }

    void OnEntityEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
        // On AnimationEvent with a "Complete" event, SetAnimation replays the current index; it doesn't step
        // forward.
        if (eventId == DorvinoEvents.AnimationEvent)
        {
            var args = eventArgs as AnimationEventArgs;

            if (args.AnimationEvent == "Complete")
            {
                SetAnimation();
            }
        }
    }
}
