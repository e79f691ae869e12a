/*
 * Starts the service once per test collection and gives tests typed HTTP calls, plus helpers that
 * drive the certificate dialog the service opens on its own thread. The dialog helpers find forms
 * through Application.OpenForms and read private control fields by reflection. Every control
 * access is marshalled onto the form's thread with Invoke, and WaitFor polls for up to 60 seconds.
 * Dispose closes the HTTP client before stopping the host.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using LorveRo.Host;
using Newtonsoft.Json;
using Xunit;

namespace LorveRo.Tests
{
    /// <summary>
    /// The empty class only binds the name Host to HostFixture, so classes marked with that
    /// collection share one instance.
    /// </summary>
    [CollectionDefinition("Host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }

    /// <summary>
    /// Starts the service in-process as Program does and talks to it over HTTP. The test
    /// certificates are in the Mono store that scripts/test.sh fills.
    /// </summary>
    public class HostFixture : IDisposable
    {
        public const string Serial = "5A11E0A1";
        public const string ExpiredSerial = "5A11E0A2";
        public const string RevokedSerial = "5A11E0A3";
        public const string SignerName = "Nguyen Van An";

        /// <summary>
        /// Field initializers run in order, so the host is started before the client is made, and
        /// it lives until Dispose.
        /// </summary>
        private readonly IDisposable host = Program.StartHost();
        /// <summary>
        /// The two-minute timeout leaves room for requests that wait on a dialog driven by the
        /// test.
        /// </summary>
        private readonly HttpClient client = new HttpClient { BaseAddress = new Uri(Program.BaseAddress), Timeout = TimeSpan.FromMinutes(2) };

        public static X509Certificate2 Signer
        {
            get
            {
                // The store is opened on each read; indexing with [0] throws if the serial is not
                // in the CurrentUser My store.
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
                X509Certificate2 cert = store.Certificates.Find(X509FindType.FindBySerialNumber, Serial, false)[0];
                store.Close();
                return cert;
            }
        }

        public T Post<T>(string route, object body)
        {
            StringContent content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            // The HTTP status is not checked: whatever body comes back is deserialized, and
            // .Result blocks the calling thread.
            return JsonConvert.DeserializeObject<T>(client.PostAsync(route, content).Result.Content.ReadAsStringAsync().Result);
        }

        public T Get<T>(string route)
        {
            return JsonConvert.DeserializeObject<T>(client.GetStringAsync(route).Result);
        }

        /// <summary>
        /// Sends the request, waits for the dialog it opens and lets drive answer it.
        /// </summary>
        public static T WithDialog<T>(Func<T> request, Action<Form> drive)
        {
            // The request runs on a pool thread because it does not return until the dialog is
            // answered; the form is taken to be any visible open form whose comboBoxCertificates
            // already lists certificates.
            Task<T> call = Task.Run(request);
            Form form = WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && Control<ComboBox>(f, "comboBoxCertificates").Items.Count > 0));
            drive(form);
            return call.Result;
        }

        /// <summary>
        /// Picks the certificate named name, waits for the background check to enable "Đồng ý" and
        /// presses it.
        /// </summary>
        public static void Approve(Form form, string name)
        {
            Button approve = Choose(form, name);
            // The probe returns the button once it is enabled and null before, so WaitFor keeps
            // polling.
            WaitFor(() => (bool)form.Invoke(new Func<bool>(() => approve.Enabled)) ? approve : null);
            form.Invoke(new Action(() => approve.PerformClick()));
        }

        public static Button Choose(Form form, string name)
        {
            ComboBox combo = Control<ComboBox>(form, "comboBoxCertificates");
            // IndexOf gives -1 for an unknown name, and setting SelectedIndex to -1 clears the
            // selection.
            form.Invoke(new Action(() => combo.SelectedIndex = combo.Items.IndexOf(name)));
            return Control<Button>(form, "btnAproove");
        }

        public static T Control<T>(Form form, string name)
        {
            // Reads a private instance field of the form's runtime type by name; the cast throws
            // if the field holds another type.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static T WaitFor<T>(Func<T> probe) where T : class
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Probes every 100 ms for at most 60 seconds, then throws TimeoutException.
            while (watch.Elapsed < TimeSpan.FromSeconds(60))
            {
                T found = probe();
                if (found != null)
                {
                    return found;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        public static string TempFolder()
        {
            // A GUID name gives each call a new, empty folder under the temp path.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        public void Dispose()
        {
            client.Dispose();
            host.Dispose();
        }
    }
}
