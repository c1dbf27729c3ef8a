/*
 * Holds the plug-in class with a one-time library flag, and a second Rhino command built like
 * tcSetParamTrial. It decrypts and compiles its own embedded Python resource with its own key on
 * first use, caches the compiled code for later runs, and executes it against the active document.
 */
using System;
using System.Reflection;

using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.Runtime;

public class CompilerPlugin : Rhino.PlugIns.PlugIn
{
  /// <summary>
  /// Static, so every command shares it; once set, it stays true for the life of the process.
  /// </summary>
  static bool librariesLoaded = false;

  /// <summary>
  /// Called at the start of each command run; only the first call sets the flag, and later calls
  /// return at once.
  /// </summary>
  internal static void LoadLibraries()
  {
    if (librariesLoaded)
      return;

    librariesLoaded = true;
  }
  protected override LoadReturnCode OnLoad(ref string errorMessage)
  {
    // Adds nothing to the base plug-in load behaviour.
    return base.OnLoad(ref errorMessage);
  }
}
[Rhino.Commands.CommandStyle(Rhino.Commands.Style.ScriptRunner)]
public class Command_tcMakeFileTrial : Rhino.Commands.Command
{
  PythonScript m_script;
  PythonCompiledCode m_compiledCode;

  public override string EnglishName { get { return "tcMakeFileTrial"; } }

  protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
  {
    CompilerPlugin.LoadLibraries();
    // Compiles only when no compiled code is cached, so the resource is decrypted once per
    // successful compile.
    if (null == m_compiledCode)
    {
      System.Resources.ResourceManager rm = new System.Resources.ResourceManager("ScriptCode", System.Reflection.Assembly.GetExecutingAssembly());
      string code = rm.GetString("tcMakeFileTrial");
      code = DecryptString(code);
      m_script = PythonScript.Create();
      m_compiledCode = m_script.Compile(code);
    }
    if(null == m_compiledCode)
    {
      RhinoApp.WriteLine("The script code for {0} could not be retrieved or compiled.", EnglishName);
      return Rhino.Commands.Result.Failure;
    }
    m_script.ScriptContextDoc = doc;
    m_script.SetVariable("__name__", "__main__");
    m_compiledCode.Execute(m_script);
    return Rhino.Commands.Result.Success;
  }
  private string DecryptString(string text)
  {
    if (null == text) { throw new ArgumentNullException("text"); }
    if (0 == text.Length) { return string.Empty; }
    byte[] array = System.Convert.FromBase64String(text);
    System.Security.Cryptography.RijndaelManaged rm = new System.Security.Cryptography.RijndaelManaged();
    rm.KeySize = 128;
    rm.BlockSize = 128;
    // Key and IV are both the 16 bytes of this Guid, matching the 128-bit sizes set above; a
    // resource encrypted under another key fails to decrypt.
    Guid g = new Guid("00000000-0000-0000-0000-000000000002");
    rm.Key = g.ToByteArray();
    rm.IV = g.ToByteArray();
    rm.Mode = System.Security.Cryptography.CipherMode.CBC;
    rm.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
    var xfrm = rm.CreateDecryptor();
    byte[] decryptedArray = xfrm.TransformFinalBlock(array, 0, array.Length);
    // The decrypted bytes are read as UTF-8 and returned as the Python source to compile.
    return System.Text.Encoding.UTF8.GetString(decryptedArray);
  }
}
