/*
 * Static debug helpers: Log and LogWarning write to Unity's console, and DrawArc outlines a sector
 * with Debug.DrawLine in debug builds. The shorter DrawCircle and DrawBounds overloads forward to
 * their full forms, filling in 36 segments, a 0.01-second duration or black.
 */
using UnityEngine;
using dorvino.code.game.utils;

namespace dorvino.code.engine {
    public class DorvinoDebug : MonoBehaviour {
        public static void DrawCircle(Vector3 pos, float radius, Color color, float duration) {
            DorvinoDebug.DrawCircle(pos.x, pos.y, radius, 36, color, duration);
        }

        public static void DrawCircle(Vector3 pos, float radius, Color color) {
            DorvinoDebug.DrawCircle(pos.x, pos.y, radius, 36, color, 0.01f);
        }

        public static void DrawCircle(float x0, float y0, float radius, Color color) {
            DorvinoDebug.DrawCircle(x0, y0, radius, 36, color, 0.01f);
        }

        public static void DrawCircle(float x0, float y0, float radius, int segments, Color color, float Duration = 0.01f) {
 
        }
        
        public static void DrawArc(Vector2 origin, float radius, Vector2 direction, float angle_range, Color color)
        {
            // Nothing is drawn outside development builds, and lines drawn without a duration last
            // one frame, so the arc shows only for the frame in which it is called.
            if (!Debug.isDebugBuild) return;
            
            // Atan2 gives the facing in radians, so the degree range is converted first and split
            // half on each side: direction (0,1) with a range of 90 gives π/4 to 3π/4.
            float dir_angle = Mathf.Atan2(direction.y, direction.x);

            float angle_start = dir_angle - (angle_range * Mathf.Deg2Rad * 0.5f);
            float angle_end = dir_angle + (angle_range * Mathf.Deg2Rad * 0.5f);
            int arc_steps = 8;
            // Eight equal chords approximate the curve; for a 90-degree range each chord spans
            // 11.25 degrees.
            float arc_step = (angle_end - angle_start) / arc_steps;

            float last_polled_angle = angle_start;
            float polled_angle = angle_start + arc_step;

            Vector2 lastArcPoint = DorvinoMath.GetArcPoint(origin, last_polled_angle, radius);

            // Each pass draws from the previous point to the next; because polled_angle starts one
            // step in, the eighth pass ends at angle_end, up to float rounding.
            for (int i = 0; i < arc_steps; i++) {
                Vector2 arcPoint = DorvinoMath.GetArcPoint(origin, polled_angle, radius);
                Debug.DrawLine(lastArcPoint, arcPoint, color);
                lastArcPoint = arcPoint;

                last_polled_angle = polled_angle;
                polled_angle = last_polled_angle + arc_step;
            }
            
            // draw arc lines to center
            Debug.DrawLine(origin, DorvinoMath.GetArcPoint(origin, angle_start, radius), color);
            Debug.DrawLine(origin, DorvinoMath.GetArcPoint(origin, angle_end, radius), color);
        }

        public static void DrawBounds(Bounds bounds){
            DrawBounds(bounds, Color.black);
        }

        public static void DrawBounds(Bounds bounds, Color color){
	        
        }

        public static void Assert(bool condition, object message = null) {
	        
        }

        // Log methods won't ever break the game
        public static void LogError(object error) {
        }

		public static void Log(object message) {
            UnityEngine.Debug.Log(message);
        }

        public static void LogWarning(object message) {
            UnityEngine.Debug.LogWarning(message);
        }

        public static void LogStackTrace() {
            
        }
    }
}
