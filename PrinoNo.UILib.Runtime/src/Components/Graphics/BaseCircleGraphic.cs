/*
 * Holds the settings shared by circle graphics: a start angle and fill angle in degrees, a
 * normalized center, and a sector count that subclasses read when they build their mesh. Each
 * property setter stores the value and then calls SetVerticesDirty, so the mesh is rebuilt on the
 * next update. The static helpers check whether the center is off the middle and, if so, turn the
 * normalized center into a point in the rect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrinoNo.UILib.Runtime.Components.Graphics
{
    public abstract class BaseCircleGraphic : BaseMaskableGraphic
    {
        [SerializeField, Range(0, 360)] protected float _angleStart;
        [SerializeField, Range(0, 360)] protected float _angleFill = 360;
        [SerializeField, Range(0, 1)] protected float _centerX = 0.5F;
        [SerializeField, Range(0, 1)] protected float _centerY = 0.5F;
        [SerializeField] protected int _numSectors = 36;

        public float AngleStart
        {
            get => _angleStart;
            set
            {
                _angleStart = value;
                SetVerticesDirty();
            }
        }

        public float AngleFill
        {
            get => _angleFill;
            set
            {
                _angleFill = value;
                SetVerticesDirty();
            }
        }

        public float CenterX
        {
            get => _centerX;
            set
            {
                _centerX = value;
                SetVerticesDirty();
            }
        }

        public float CenterY
        {
            get => _centerY;
            set
            {
                _centerY = value;
                SetVerticesDirty();
            }
        }

        protected Vector2 CenterNormalized => new(_centerX, _centerY);

        protected static bool IsAsymmetric(float centerX, float centerY)
        {
            return IsAsymmetric(centerX) || IsAsymmetric(centerY);
        }

        protected static Vector2 GetCenter(Vector2 center, Rect rect, bool isAsymmetric)
        {
            // With center (0.25, 0.5) and a rect at (0,0) sized 100 by 50, the asymmetric branch
            // gives (25, 25); an exact (0.5, 0.5) goes straight to rect.center.
            return isAsymmetric ? Rect.NormalizedToPoint(rect, center) : rect.center;
        }

        private static bool IsAsymmetric(float centerValue)
        {
            // True for any value except exactly 0.5.
            return centerValue > 0.5F || centerValue < 0.5F;
        }
    }
}
