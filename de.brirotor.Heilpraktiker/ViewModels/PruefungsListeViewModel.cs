/*
 * Drives the exam list. At construction it groups the exam headers from DataService into a bought
 * group placed first and a not-bought group, then keeps both current from DataService events.
 * Starting an exam goes through CheckIfPruefungCanStartAsync, which locks the exam's id and buys
 * the exam if needed. SelectPruefungCommand then resumes the exam and navigates to it, and
 * ExitedPruefungCommand stops it, updates its header and unlocks the id. Both purchase paths share
 * ongoingIapTask under currentPruefungsIdLock, so only one store purchase runs at a time, and the
 * full-version purchase reserves id -1 in the same id lock.
 */
using CommunityToolkit.Mvvm.Input;
using de.brirotor.Heilpraktiker.Model;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace de.brirotor.Heilpraktiker.ViewModels
{
    public class PruefungsListeViewModel : ViewModelBase
    {
        private readonly AppStoreService appStoreService;
        private readonly DataService dataService;

        /// <summary>
        /// Setting this re-evaluates ReloadCommand's can-execute, so reload is disabled while a
        /// reload is running.
        /// </summary>
        public bool IsReloading
        {
            get => isReloading;
            set
            {
                isReloading = value;
                NotifyPropertyChanged(nameof(IsReloading));
                (ReloadCommand as Command)?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// True while a purchase task is stored; both purchase paths set and clear that task under
        /// currentPruefungsIdLock.
        /// </summary>
        public bool IapOngoing => this.ongoingIapTask != null;

        public string VollversionText { get; private set; }

        public ObservableCollection<GroupedPruefungen> Pruefungen { get; } =
        new ObservableCollection<GroupedPruefungen>();

        public ICommand SelectPruefungCommand { get; }
        public ICommand ExitedPruefungCommand { get; }
        public ICommand SettingsCommand { get; }
        public ICommand ReloadCommand { get; }
        public ICommand IapAbbrechenCommand { get; }
        public ICommand KaufeVollversionCommand { get; }


        public PruefungsListeViewModel(AppStoreService appStoreService, DataService dataService)
        {
            this.appStoreService = appStoreService;
            this.dataService = dataService;

            // The first check reserves id -1 through DataService's id lock. The second check
            // repeats the IapOngoing test because the lock was released in between, and it gives
            // -1 back if a purchase started meanwhile.
            this.KaufeVollversionCommand = 
                new Command(async () =>
                {
                    lock (this.currentPruefungsIdLock)
                    {
                        if (this.IapOngoing)
                            return;
                        if (!this.dataService.TryLockPruefungsId(-1))
                            return;
                    }

                    if (!UserSettings.VollversionGekauft)
                    {
                        bool result;
                        lock (this.currentPruefungsIdLock)
                        {
                            if (this.IapOngoing)
                            {
                                this.dataService.UnlockPruefungsId(-1);
                                return;
                            }

                            this.ongoingIapTask = this.dataService.KaufeVollversionAsync();
                            this.NotifyPropertyChanged(nameof(IapOngoing));
                        }

                        // ConfigureAwait(true) resumes on the captured context, so the following
                        // notice is raised there.
                        result = await this.ongoingIapTask.ConfigureAwait(true);

                        lock (this.currentPruefungsIdLock)
                        {
                            this.ongoingIapTask = null;
                            this.NotifyPropertyChanged(nameof(IapOngoing));
                        }

                        if (!result)
                            this.dataService.UnlockPruefungsId(-1);
                    }
                },
                () =>
                {
                    // The command can run only while UserSettings does not yet record the full
                    // version as bought.
                    return !UserSettings.VollversionGekauft;
                });

            this.SelectPruefungCommand =
                new Command<(PruefungsKopf Pruefung, bool? NormalModus)>(async p =>
                {
                    var pr = dataService.GetBearbeitungsPruefung(p.Pruefung.Id);
                    pr.Resume();
                    // The mode comes from the tuple: null keeps the exam's current mode, false
                    // selects display mode and true selects exam mode.
                    pr.Modus = !p.NormalModus.HasValue 
                               ? pr.Modus
                               : (p.NormalModus == false 
                                     ? Modus.Anzeigen
                                     : Modus.Pruefung);

                    lock (this.currentPruefungsIdLock)
                    {
                        // Remembered so that ExitedPruefungCommand knows which exam to stop and
                        // unlock.
                        this.currentPruefungsId = pr.Id;
                    }

                    await Shell.Current.GoToAsync($"pruefung?id={pr.Id}");
                });

            this.ExitedPruefungCommand = new Command(() =>
            {
                var id = this.currentPruefungsId;
                var pr = dataService.GetBearbeitungsPruefung(id);
                if (pr != null)
                {
                    pr.Stop();
                    // Only the header in the bought group is refreshed, and a missing header is
                    // skipped.
                    this.Pruefungen.FirstOrDefault(g => g.IsGekauft)
                        ?.FirstOrDefault(pr => pr.Id == id)?.Update(pr);
                }
                // The id is unlocked even when no exam was found, and resetting the id to 0 then
                // marks that no exam is open.
                dataService.UnlockPruefungsId(id);
                lock (this.currentPruefungsIdLock)
                {
                    this.currentPruefungsId = 0;
                }
            });

            this.SettingsCommand = new Command(async () =>
            {
                await Shell.Current.GoToAsync("settings");
            });

            this.ReloadCommand = new Command(async () =>
            {
                IsReloading = true;
                await this.dataService.UpdatePruefungen();
                IsReloading = false;

            },
            () =>
            {
                return !this.IsReloading;
            });

            IapAbbrechenCommand = new Command(() =>
            {

            });

            this.dataService.VollversionPreisChanged += (sender, args) =>
            {
                // Sends the price update to the main thread; the returned task is discarded, so
                // the handler does not wait for it.
                _ = MainThread.InvokeOnMainThreadAsync(() =>
                {
                    this.VollversionText = args.Preis;
                    this.NotifyPropertyChanged(nameof(VollversionText));
                });
            };

            this.VollversionText = dataService.CurrentVollversionPreisString;
            this.NotifyPropertyChanged(nameof(VollversionText));

            dataService.PruefungChanged += (sender, args) =>
            {
                _ = MainThread.InvokeOnMainThreadAsync(() =>
                {
                    PruefungsKopf pk;
                    try
                    {
                        // An exam whose header constructor throws, such as one with an unknown
                        // purchase state, is skipped, as in the initial fill.
                        pk = new PruefungsKopf(args.Pruefung);
                    }
                    catch (Exception) { return; }
                    lock (Pruefungen)
                    {
                        // A missing group is created on demand: the bought group goes first and
                        // the not-bought group goes last.
                        if (!this.Pruefungen.Any(gp => gp.IsGekauft == pk.IsGekauft))
                        {
                            if (pk.IsGekauft)
                            {
                                this.Pruefungen.Insert(0, new GroupedPruefungen(pk.IsGekauft));
                            }
                            else
                            {
                                this.Pruefungen.Add(new GroupedPruefungen(pk.IsGekauft));
                            }
                        }
                        // Removes the old header by ShopId from every group, so an exam that moved
                        // from not bought to bought leaves its former group.
                        foreach (var pg in this.Pruefungen)
                        {
                            var p = pg.FirstOrDefault(p => p.ShopId == args.Pruefung.ShopId);
                            if (p != null)
                                pg.Remove(p);
                        }
                        // Inserts at the number of entries whose ShopId compares greater, ignoring
                        // case, which keeps the group in descending order: with C, A present, a
                        // new B goes to index 1 and gives C, B, A.
                        this.Pruefungen.First(gp => gp.IsGekauft == pk.IsGekauft)
                            .Insert(
                                this.Pruefungen.First(gp => gp.IsGekauft == pk.IsGekauft)
                                    .Count(p => string.Compare(p.ShopId, args.Pruefung.ShopId, comparisonType: StringComparison.InvariantCultureIgnoreCase) > 0),
                                pk);
                    }
                });
            };

            lock (Pruefungen)
            {
                this.Pruefungen.Clear();
                // Only free exams and exams with a known purchase state are listed, sorted by
                // ShopId in descending order, the same direction that later inserts keep.
                foreach (var p in dataService.GetPruefungen().Where(p => p.IsKostenlos || p.IsGekauft != null).OrderByDescending(p => p.ShopId))
                {
                    PruefungsKopf pk;
                    try
                    {
                        pk = new PruefungsKopf(p);
                    }
                    catch (Exception) { continue; }
                    if (!this.Pruefungen.Any(gp => gp.IsGekauft == pk.IsGekauft))
                    {
                        if (pk.IsGekauft)
                        {
                            this.Pruefungen.Insert(0, new GroupedPruefungen(pk.IsGekauft));
                        }
                        else
                        {
                            this.Pruefungen.Add(new GroupedPruefungen(pk.IsGekauft));
                        }
                    }
                    this.Pruefungen.First(gp => gp.IsGekauft == pk.IsGekauft).Add(pk);
                }
            }
            this.NotifyPropertyChanged(nameof(Pruefungen));
        }

        /// <summary>
        /// Taken around changes to ongoingIapTask and currentPruefungsId and around the DataService
        /// id lock calls, so those changes happen together.
        /// </summary>
        private readonly System.Threading.Lock currentPruefungsIdLock = new System.Threading.Lock();

        /// <summary>
        /// Returns true only when the exam's id is locked and the exam is bought, and the id stays
        /// locked until ExitedPruefungCommand releases it. It returns false when a purchase is
        /// running, p is null, the id is already locked, a purchase started meanwhile, or the store
        /// purchase fails. In the last two cases it first gives back the id it had locked.
        /// </summary>
        public async Task<bool> CheckIfPruefungCanStartAsync(PruefungsKopf p)
        {
            lock (this.currentPruefungsIdLock)
            {
                if (this.IapOngoing || p == null)
                    return false;
                if (!this.dataService.TryLockPruefungsId(p.Id))
                    return false;
            }

            if (!p.IsGekauft)
            {
                bool result;
                lock (this.currentPruefungsIdLock)
                {
                    // Re-checked because the lock was released after the id was locked, and the id
                    // is given back before returning false.
                    if (this.IapOngoing)
                    {
                        this.dataService.UnlockPruefungsId(p.Id);
                        return false;
                    }
  
                    this.ongoingIapTask = this.appStoreService.KaufePruefung(p.ShopId);
                    this.NotifyPropertyChanged(nameof(IapOngoing));
                }

                result = await this.ongoingIapTask.ConfigureAwait(true);

                lock (this.currentPruefungsIdLock)
                {
                    this.ongoingIapTask = null;
                    this.NotifyPropertyChanged(nameof(IapOngoing));
                }

                if (!result)
                {
                    this.dataService.UnlockPruefungsId(p.Id);
                    return false;
                }

                // Records the purchase in DataService only after the store reports success.
                this.dataService.PruefungGekauft(p.ShopId);
                return true;
            }
            return true;
        }

        /// <summary>
        /// Id of the exam opened last; 0 when no exam is open.
        /// </summary>
        private int currentPruefungsId;
        /// <summary>
        /// Non-null while a store purchase runs; shared by the full-version purchase and the exam
        /// purchase.
        /// </summary>
        private Task<bool> ongoingIapTask;
        private bool isReloading;
    }
}
