/*
 * Declares an internal class with no members.
 */
namespace LandaTro
{
  internal class CarpetHelper
  {
  }
}
