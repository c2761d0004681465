/*
 * Sends the object on a gravity arc toward a target and destroys it on landing. Play stores a
 * callback, takes the target from args[0] (a boxed Vector3) and computes a launch velocity. Update
 * applies gravity and motion each frame, and once y drops below zero it runs the callback and
 * destroys the object.
 */
namespace Battleship.Animation
{
    using System;

    using UnityEngine;

    public class Projectile : MonoBehaviour, IAnimation
    {
        private Action m_Callback;

        private Vector3 m_Target = Vector3.zero;
        private Vector3 m_Velocity = Vector3.zero;

        public void Play(Action callback, params object[] args)
        {
            this.m_Callback = callback;
            this.m_Target = (Vector3)args[0];
            this.m_Velocity = this.CalculateInitialVelocity(0.75f);
        }

        void Update()
        {
            this.m_Velocity.y -= 9.8f * Time.deltaTime * this.transform.localScale.y;
            this.transform.position += this.m_Velocity * Time.deltaTime;

            if (this.transform.position.y < 0f)
            {
                this.m_Callback();
                Destroy(this.gameObject);
            }
        }

        private Vector3 CalculateInitialVelocity(float time)
        {
            Vector3 distance = this.m_Target - this.transform.position;
            // Solving d = v·t − ½·g·t² for v with g = 9.8 gives d/t plus 4.9·t upward; at t = 0.75
            // that adds 3.675 to y. Update scales gravity by localScale.y, so the arc meets the
            // target exactly only at a y scale of 1.
            Vector3 velocity = (distance / time) + (new Vector3(0f, 9.8f * 0.5f, 0f) * time);

            return velocity;
        }
    }
}
