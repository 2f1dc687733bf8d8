/*
 * Declares an empty public class with no fields or methods.
 */
using UnityEngine;
namespace DentedPixel{
public class LeanDummy{
}
}
