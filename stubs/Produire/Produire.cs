// Stand-in for the host program that loads this plug-in: only the plug-in types that the
// plug-in's classes name. The host itself is not on these machines.
using System;

namespace Produire
{
  /// <summary>A class that the host's scripts can create and call.</summary>
  public interface IProduireClass { }

  /// <summary>A class whose members the host's scripts reach without creating it themselves.</summary>
  public interface IProduireStaticClass { }

  /// <summary>Marks a method that the host's scripts call with the object followed by the particle.</summary>
  [AttributeUsage(AttributeTargets.Method)]
  public class 自分Attribute : Attribute
  {
    public 自分Attribute(string 助詞) { this.助詞 = 助詞; }

    public string 助詞 { get; }
  }
}
