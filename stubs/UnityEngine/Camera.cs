// Stands in for Unity's UnityEngine.Camera: a perspective camera whose screen is Screen's size.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public bool orthographic;
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (GameObject go in EngineHost.AllObjects())
                {
                    Camera c = go._Find(typeof(Camera)) as Camera;
                    if (c != null && c.isActiveAndEnabled)
                    {
                        if (go.CompareTag("MainCamera"))
                        {
                            return c;
                        }
                        // Unlike Unity, whose Camera.main is null when no enabled camera is tagged
                        // MainCamera, this stub falls back to the first active, enabled camera it
                        // finds.
                        any = any ?? c;
                    }
                }
                return any;
            }
        }

        // Screen point to a point in camera space at depth z (x right, y up, z forward).
        private Vector3 _ToCameraSpace(Vector3 screen)
        {
            float halfH = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Math.PI / 360.0) * screen.z;
            float halfW = halfH * Screen.width / Screen.height;
            float nx = screen.x / Screen.width * 2f - 1f;
            float ny = screen.y / Screen.height * 2f - 1f;
            return new Vector3(nx * halfW, ny * halfH, screen.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + transform.rotation * _ToCameraSpace(position);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 origin = orthographic ? near : transform.position;
            Vector3 dir = orthographic ? transform.forward : near - transform.position;
            return new Ray(origin, dir);
        }
    }
}
