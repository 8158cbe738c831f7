// Plain stand-in for the host part of Unity's engine: the scene, the frame step with its
// messages, invokes and coroutines, and simple box contacts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly List<Timer> invokes = new List<Timer>();
        internal static readonly List<Timer> routines = new List<Timer>();
        internal static double now;
        private static HashSet<(Collider a, Collider b)> contacts = new HashSet<(Collider a, Collider b)>();

        // An invoke by name, or a coroutine
        internal class Timer
        {
            public MonoBehaviour owner;
            public string name;
            public IEnumerator body;
            public double due;
            public float rate;
        }

        // Empties the scene and sets the clock and the keys back
        public static void Clear()
        {
            objects.Clear();
            doomed.Clear();
            invokes.Clear();
            routines.Clear();
            contacts.Clear();
            now = Time.time = 0;
            Input.Hold();
            Input.EndFrame();
        }

        // One frame: physics, Start/Update, due invokes, coroutines, then the destroys
        public static void Step(float deltaTime)
        {
            now += deltaTime;
            Time.time = (float)now;
            Time.deltaTime = deltaTime;
            Physics(deltaTime);
            foreach (GameObject go in objects.ToArray())
            {
                Send(go, "Update", null);
            }
            foreach (Timer call in invokes.ToArray())
            {
                if (invokes.Contains(call) && Due(call))
                {
                    call.due += call.rate;
                    Call(call.owner, call.name, null);
                }
            }
            foreach (Timer routine in routines.ToArray())
            {
                if (routines.Contains(routine) && Due(routine))
                {
                    Resume(routine);
                }
            }
            foreach (GameObject go in doomed)
            {
                objects.Remove(go);
                invokes.RemoveAll(call => call.owner.gameObject == go);
                routines.RemoveAll(routine => routine.owner.gameObject == go);
            }
            doomed.Clear();
            Input.EndFrame();
        }

        // Frame times add up with rounding, so a wait of six frames of 1/60 s still ends on the sixth
        private static bool Due(Timer timer) => now >= timer.due - 1e-6;

        // Runs a coroutine to its next yield; it resumes after the WaitForSeconds it yields
        internal static void Resume(Timer routine)
        {
            routines.Remove(routine);
            if (routine.body.MoveNext())
            {
                routine.due = now + ((routine.body.Current as WaitForSeconds)?.seconds ?? 0);
                routines.Add(routine);
            }
        }

        // Calls a message on each script of an active object, starting a script before its first message
        private static void Send(GameObject go, string message, object argument)
        {
            foreach (Component part in go.components)
            {
                if (go.activeSelf && part is MonoBehaviour behaviour)
                {
                    if (!behaviour.started)
                    {
                        behaviour.started = true;
                        Call(behaviour, "Start", null);
                    }
                    Call(behaviour, message, argument);
                }
            }
        }

        private static void Call(MonoBehaviour behaviour, string name, object argument)
        {
            MethodInfo method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            object[] arguments = method?.GetParameters().Length == 1 ? new[] { argument } : null;
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        // Rigidbodies fall and move, then touching boxes get their contact messages
        private static void Physics(float deltaTime)
        {
            List<Collider> boxes = new List<Collider>();
            foreach (GameObject go in objects)
            {
                Rigidbody body = go.GetComponent<Rigidbody>();
                Collider box = go.GetComponent<Collider>();
                if (go.activeSelf && body != null)
                {
                    body.velocity.y -= body.useGravity ? 9.81f * deltaTime : 0;
                    go.transform.position += body.velocity * deltaTime;
                }
                if (go.activeSelf && box != null)
                {
                    boxes.Add(box);
                }
            }
            HashSet<(Collider a, Collider b)> touching = new HashSet<(Collider a, Collider b)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    if (Touch(boxes[i], boxes[j]))
                    {
                        touching.Add((boxes[i], boxes[j]));
                    }
                }
            }
            foreach ((Collider a, Collider b) pair in touching)
            {
                bool known = contacts.Contains(pair);
                if (!pair.a.isTrigger && !pair.b.isTrigger)
                {
                    Tell(pair, known ? "OnCollisionStay" : "OnCollisionEnter");
                }
                else if (!known)
                {
                    Tell(pair, "OnTriggerEnter");
                }
            }
            foreach ((Collider a, Collider b) pair in contacts)
            {
                if (!touching.Contains(pair) && !pair.a.isTrigger && !pair.b.isTrigger)
                {
                    Tell(pair, "OnCollisionExit");
                }
            }
            contacts = touching;
        }

        // Sends a contact message to both sides that are still in the scene
        private static void Tell((Collider a, Collider b) pair, string message)
        {
            foreach ((Collider self, Collider other) in new[] { pair, (pair.b, pair.a) })
            {
                if (objects.Contains(self.gameObject))
                {
                    Send(self.gameObject, message, message == "OnTriggerEnter" ? other : new Collision { gameObject = other.gameObject });
                }
            }
        }

        // Boxes touch when, on every axis, they overlap or lie less than 0.01 apart, and one has a
        // Rigidbody. A Rigidbody in a solid box without one is pushed out along the shortest axis.
        private static bool Touch(Collider a, Collider b)
        {
            Rigidbody bodyA = a.GetComponent<Rigidbody>();
            Rigidbody bodyB = b.GetComponent<Rigidbody>();
            if (bodyA == null && bodyB == null)
            {
                return false;
            }
            Vector3 overlap = (a.size + b.size) / 2;
            int shortest = 0;
            for (int axis = 0; axis < 3; axis++)
            {
                overlap[axis] -= Math.Abs(a.transform.position[axis] - b.transform.position[axis]);
                if (overlap[axis] <= -0.01f)
                {
                    return false;
                }
                shortest = overlap[axis] < overlap[shortest] ? axis : shortest;
            }
            if (!a.isTrigger && !b.isTrigger && overlap[shortest] > 0 && (bodyA == null || bodyB == null))
            {
                Rigidbody body = bodyA ?? bodyB;
                Vector3 position = body.transform.position;
                position[shortest] += position[shortest] >= (body == bodyA ? b : a).transform.position[shortest] ? overlap[shortest] : -overlap[shortest];
                body.transform.position = position;
                body.velocity[shortest] = 0;
            }
            return true;
        }
    }
}
