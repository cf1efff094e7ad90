// Does Android's part for NotVPR_Remote: starts the app and its launcher activity, shows the page's
// picker, status and progress, and turns each typed line into a touch.
using System.Globalization;
using Android.Runtime;
using NotVPR_Remote;

// The application has to be created first: MauiAppCompatActivity.OnCreate reads
// IPlatformApplication.Current, which MauiApplication.OnCreate sets.
var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
application.OnCreate();
var activity = new MainActivity();
activity.PerformCreate(null);

// This is the page that the activity's OnCreate made Shell create. The cast throws if it is not a
// ContentPage.
var page = (ContentPage)Shell.Current.CurrentPage;
var picker = page.FindByName<Picker>("DevicePicker");
var status = page.FindByName<Label>("StatusLabel");
var progress = page.FindByName<ProgressBar>("PlaybackProgress");
var slider = page.FindByName<Slider>("PlaybackSlider");
// Only Buttons that sit directly in the page's top Layout are found.
var buttons = ((Layout)page.Content).OfType<Button>().ToList();

Console.WriteLine($"Picker: {picker.Title} [{string.Join(", ", picker.Items)}]");
Console.WriteLine("Status: " + status.Text);
// These handlers print only changes made from here on, which is why the first status is printed
// above.
status.PropertyChanged += (_, e) =>
{
    if (e.PropertyName == nameof(Label.Text))
        Console.WriteLine("Status: " + status.Text);
};
progress.PropertyChanged += (_, e) =>
{
    if (e.PropertyName == nameof(ProgressBar.Progress))
        Console.WriteLine("Progress: " + progress.Progress);
};
Console.WriteLine("Type a button's text, pick N or slide V; an empty line ends.");

string line;
// The loop ends on an empty line or at end of input, where ReadLine returns null.
while (!string.IsNullOrEmpty(line = Console.ReadLine()))
{
    var words = line.Split(' ');
    var button = buttons.FirstOrDefault(b => b.Text == line);
    // The pick and slide commands are checked before buttons, so a two-word button text starting
    // with "pick" could never be tapped.
    if (words[0] == "pick" && words.Length == 2)
        picker.SelectedIndex = int.Parse(words[1]);
    else if (words[0] == "slide" && words.Length == 2)
        slider.Value = double.Parse(words[1], CultureInfo.InvariantCulture);
    else if (button != null)
        button.SendClicked();
    else
        Console.WriteLine("No such touch: " + line);
}

// This calls MauiAppCompatActivity.OnDestroy, which tells the window it is being destroyed.
activity.PerformDestroy();
