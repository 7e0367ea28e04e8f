using System;

namespace QuaroLor
{
  /// <summary>
  /// Age check asked before a banner tap leaves the game.
  /// </summary>
  public interface IParentalControl
  {
    event Action AgeConfirmed;

    void ShowParentalControl();
  }
}
