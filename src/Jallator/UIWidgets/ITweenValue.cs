using UnityEngine;

namespace Jallator.UIWidgets
{
    /// <summary>
    /// Tween value.
    /// </summary>
    internal interface ITweenValue
    {
        /// <summary>
        /// Tweens the value.
        /// </summary>
        /// <param name="floatPercentage">Float percentage.</param>
        void TweenValue(float floatPercentage);
        /// <summary>
        /// Gets a value indicating whether this <see cref="ITweenValue"/> ignores time scale.
        /// </summary>
        /// <value><c>true</c> if ignore time scale; otherwise, <c>false</c>.</value>
        bool ignoreTimeScale { get; }

        /// <summary>
        /// Gets the duration.
        /// </summary>
        /// <value>The duration.</value>
        float duration { get; }

        /// <summary>
        /// Valids the target.
        /// </summary>
        bool ValidTarget();
        /// <summary>
        /// Raises the finish event.
        /// </summary>
        void OnFinish();
    }
}
