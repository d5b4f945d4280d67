using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace Modpack_Launcher {
  public partial class MainWindow : Window {
    struct MCMod {
      public string file;
      public string name;
    }

    string mcdir;
    List<MCMod> mods;

    public MainWindow() {
      InitializeComponent();

      // Everything after this resolves against the "data" folder. Only the first window built in a
      // process gets the right path, since a second one would append "\data" a second time.
      Directory.SetCurrentDirectory(Directory.GetCurrentDirectory() + "\\data");
      mcdir = Directory.GetCurrentDirectory();
    }

    static string QuoteArgument(string value) {
      // Quotes are removed rather than escaped, and trailing backslashes are trimmed so that they
      // cannot escape the closing quote.
      return "\"" + value.Replace("\"", string.Empty).TrimEnd('\\') + "\"";
    }

    private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
      if(NameBox.Text == "Name") {
        NameBox.Text = string.Empty;
      }
    }

    private void Grid_GotFocus(object sender, RoutedEventArgs e) {
      try {
        // The list is loaded once, on the first focus event in the Mods tab, and later focus
        // events reuse it.
        if(mods == null) {
          mods = new List<MCMod>();
          string[] lines = File.ReadAllLines(mcdir + "\\mods\\optional.csv");
          foreach(string line in lines) {
            string[] split = line.Split(';');
            // Each line has the form "file;name". A line without a ';' throws, and the lines after
            // it are never read.
            mods.Add(new MCMod() { file = split[0], name = split[1] });

            if(File.Exists(mcdir + "\\mods\\" + split[0])) {
              OnLBox.Items.Add(new ListBoxItem() { Content = split[1] });
            }
            else if(File.Exists(mcdir + "\\mods\\off\\" + split[0])) {
              OffLBox.Items.Add(new ListBoxItem() { Content = split[1] });
            }
          }
        }
      }
      catch(Exception exception) {
        MessageBox.Show(exception.Message);
      }
    }

    private void Button_Click(object sender, RoutedEventArgs e) {
      try {
        if(OffLBox.SelectedItem != null) {
          ListBoxItem tmp = (ListBoxItem)OffLBox.SelectedItem;
          // The entry is found by display name, so two mods with the same name resolve to the
          // first one.
          string file = mods.Find(x => x.name == (string)tmp.Content).file;
          // The file is moved before the list item, so a failed move leaves the list as it was.
          File.Move(mcdir + "\\mods\\off\\" + file, mcdir + "\\mods\\" + file);
          OffLBox.Items.Remove(tmp);
          OnLBox.Items.Add(tmp);
        }
      }
      catch(Exception exception) {
        MessageBox.Show(exception.Message);
      }
    }

    private void Button_Click_1(object sender, RoutedEventArgs e) {
      try {
        if(OnLBox.SelectedItem != null) {
          ListBoxItem tmp = (ListBoxItem)OnLBox.SelectedItem;
          string file = mods.Find(x => x.name == (string)tmp.Content).file;
          File.Move(mcdir + "\\mods\\" + file, mcdir + "\\mods\\off\\" + file);
          OnLBox.Items.Remove(tmp);
          OffLBox.Items.Add(tmp);
        }
      }
      catch(Exception exception) {
        MessageBox.Show(exception.Message);
      }
    }

    private void Button_Click_2(object sender, RoutedEventArgs e) {
      try {
        if(NameBox.Text == string.Empty || NameBox.Text == "Name") {
          NameBox.Focus();
        }
        else {
          string version = "1.7.10-LiteLoader1.7.10-1.7.10-Forge10.13.3.1395-1710ls";
          string v = version;
          List<string> classPaths = new List<string>() { mcdir + @"\versions\1.7.10\1.7.10.jar" };
          string json;
          do {
            // Reads this version's description file, then follows its "inheritsFrom" value to the
            // parent version's file, until a file has no parent and the match yields an empty
            // string.
            json = File.ReadAllText(mcdir + "\\versions\\" + v + "\\" + v + ".json");
            // Only names inside the "libraries" array up to its first ']' are scanned; a library
            // block that holds a ']' of its own would cut the list short there.
            foreach(Match match in new Regex("\"name\": \"(.*)\"")
              .Matches((new Regex("\"libraries\": \\[([^\\]]*)").Match(json)).Groups[1].Value)) {
              string[] parts = match.Groups[1].Value.Split(new char[] { ':' });
              // A name "a.b:c:1.0" maps to libraries\a\b\c\1.0, and the first jar found there is
              // used. If the folder has no jar, indexing [0] throws and the launch stops with a
              // message.
              classPaths.Add(Directory.GetFiles(mcdir + @"\libraries\" + parts[0].Replace('.', '\\') + '\\' + parts[1] + '\\' + parts[2], "*.jar")[0]);
            }
            v = (new Regex("inheritsFrom\": \"(.*)\"")).Match(json).Groups[1].Value;
          } while(v != string.Empty);
          System.Diagnostics.Process.Start(JavaBox.Text, "-XX:HeapDumpPath=MojangTricksIntelDriversForPerformance_javaw.exe_minecraft.exe.heapdump " + QuoteArgument("-Xmx" + RamSlider.Value + "M") + " -Djava.library.path=\"" + mcdir + "\\versions\\" + version + '\\' + version + "-natives\" -cp \"" +
            string.Join(";", classPaths) + "\" net.minecraft.launchwrapper.Launch --tweakClass com.mumfrey.liteloader.launch.LiteLoaderTweaker --username " + QuoteArgument(NameBox.Text) + " --uuid {} --accessToken FML --userProperties {} --userType legacy --version " +
            version + " --gameDir \"" + mcdir + "\" --assetsDir \"" + mcdir + @"\assets"" --assetIndex 1.7.10 --tweakClass cpw.mods.fml.common.launcher.FMLTweaker");
        }
      }
      catch(Exception exception) {
        MessageBox.Show(exception.Message);
      }
    }

    private void RamSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
      try {
        if(RamBox.Text != RamSlider.Value.ToString()) {
          RamBox.Text = RamSlider.Value.ToString();
        }
      }
      catch {
      }
    }

    private void RamBox_TextChanged(object sender, TextChangedEventArgs e) {
      try {
        if(RamBox.Text != RamSlider.Value.ToString()) {
          // The value must parse as a ushort, so text that is not a number, or is over 65535, is
          // ignored: the slider keeps its last value, and Play hands that to Java.
          RamSlider.Value = ushort.Parse(RamBox.Text);
        }
      }
      catch {
      }
    }

    private void JavaBox_Initialized(object sender, EventArgs e) {
      using(RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\JavaSoft\Java Runtime Environment\")) {
        if(key == null || key.GetValue("CurrentVersion") == null) {
          return;
        }
        using(RegistryKey key1 = key.OpenSubKey(key.GetValue("CurrentVersion").ToString()))
          if(key1 != null && key1.GetValue("JavaHome") != null)
            JavaBox.Text = key1.GetValue("JavaHome").ToString() + @"\bin\java.exe";
      }
    }
  }
}
