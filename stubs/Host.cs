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
        internal static readonly List<Invoke> invokes = new List<Invoke>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static double now;
        private static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        private static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);

        internal class Invoke
        {
            public MonoBehaviour owner;
            public string name;
            public double due;
            public float rate;
        }

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double due;
        }

        // Empties the scene and sets the clock and the keys back
        public static void Clear()
        {
            objects.Clear();
            doomed.Clear();
            invokes.Clear();
            routines.Clear();
            contacts.Clear();
            now = 0;
            Time.time = 0;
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
            foreach (Invoke call in invokes.ToArray())
            {
                if (invokes.Contains(call) && Due(call.due))
                {
                    call.due += call.rate;
                    Call(call.owner, call.name, null);
                }
            }
            foreach (Routine routine in routines.ToArray())
            {
                if (routines.Contains(routine) && Due(routine.due))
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
        private static bool Due(double due)
        {
            return now >= due - 1e-6;
        }

        // Runs a coroutine to its next yield; it resumes after the WaitForSeconds it yields
        internal static void Resume(Routine routine)
        {
            routines.Remove(routine);
            if (routine.body.MoveNext())
            {
                WaitForSeconds wait = routine.body.Current as WaitForSeconds;
                routine.due = now + (wait == null ? 0 : wait.seconds);
                routines.Add(routine);
            }
        }

        // Calls a message on each script of an active object, starting a script before its first message
        private static void Send(GameObject go, string message, object argument)
        {
            if (!go.activeSelf)
            {
                return;
            }
            foreach (Component part in go.components.ToArray())
            {
                if (part is MonoBehaviour behaviour)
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
            if (method != null)
            {
                object[] arguments = method.GetParameters().Length == 0 ? null : new[] { argument };
                method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
        }

        // Rigidbodies fall and move, then touching boxes get their contact messages
        private static void Physics(float deltaTime)
        {
            List<Collider> boxes = new List<Collider>();
            foreach (GameObject go in objects)
            {
                if (!go.activeSelf)
                {
                    continue;
                }
                Rigidbody body = go.GetComponent<Rigidbody>();
                if (body != null)
                {
                    if (body.useGravity)
                    {
                        body.velocity += gravity * deltaTime;
                    }
                    go.transform.position += body.velocity * deltaTime;
                }
                Collider box = go.GetComponent<Collider>();
                if (box != null)
                {
                    boxes.Add(box);
                }
            }

            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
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
                bool trigger = pair.a.isTrigger || pair.b.isTrigger;
                if (!contacts.Contains(pair))
                {
                    Tell(pair, trigger ? "OnTriggerEnter" : "OnCollisionEnter");
                }
                else if (!trigger)
                {
                    Tell(pair, "OnCollisionStay");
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
                if (overlap[axis] < overlap[shortest])
                {
                    shortest = axis;
                }
            }
            if (!a.isTrigger && !b.isTrigger && overlap[shortest] > 0 && (bodyA == null || bodyB == null))
            {
                Rigidbody body = bodyA ?? bodyB;
                Collider other = body == bodyA ? b : a;
                Vector3 position = body.transform.position;
                position[shortest] += position[shortest] >= other.transform.position[shortest] ? overlap[shortest] : -overlap[shortest];
                body.transform.position = position;
                Vector3 velocity = body.velocity;
                velocity[shortest] = 0;
                body.velocity = velocity;
            }
            return true;
        }
    }
}
