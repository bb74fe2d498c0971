/*
 * Holds a single global switch that ButtonClick reads before handling key clicks.
 */
namespace Fentalia
{
  public class ButtonClickController
  {
    public static bool IsEnabled = true;
  }
}
