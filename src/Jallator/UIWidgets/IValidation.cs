using UnityEngine;
namespace Jallator.UIWidgets
{
    /// <summary>
    /// Custom Interface describing an object that can accept input for the IInputField
    /// </summary>
    public interface IValidation<T>
    {
        /// <summary>
        /// Returns whether the item is accepted as input for the field.
        /// </summary>
        bool Validate(T item);
    }


}
