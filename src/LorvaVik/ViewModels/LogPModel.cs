/*
 * Keeps an in-memory log console fed through MessagingCenter. The constructor subscribes to the
 * LogMSG event, and each message is copied and added to LOGs on the main thread, with the list
 * capped at MaxCount entries. Three commands ask for confirmation through IMessageBoxService. They
 * then clear the on-screen list, the current log file, or the whole log directory through the
 * platform IFileHelper.
 */
using System;
using System.Collections.Generic;
using Autofac;
using System.Linq.Expressions;
using App2;
using System.Threading.Tasks;
using UEventPools;
using System.Collections.ObjectModel;
using LorvaVik.Common.DATA;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorvaVik.ViewModels
{
    public class LogPModel : BaseViewModel
    {
        /// <summary>
        /// Upper bound on LOGs.Count. With 0, incoming messages are not stored at all, but a
        /// property change is still raised.
        /// </summary>
        private int MaxCount = 100;
        /// <summary>
        /// With 0, new entries are appended and trimming starts at the front. With 1, new entries
        /// are inserted at the top and trimming starts at the end, so the newest entry comes first.
        /// With any other value, nothing is stored.
        /// </summary>
        private int WorkType = 1;
        private ICommand _ClearPressCommand;
        private ICommand _ClearFilePressCommand;
        private ICommand _ClearALLPressCommand;
        public ObservableCollection<logMsg> LOGs { get; set; }
        #region Комманды
        public ICommand ClearPressCommand
        {
            get {
                return _ClearPressCommand ??
                       (_ClearPressCommand = new Command(OnClearPressCommand));
            }
        }
        private async void OnClearPressCommand(object item)
        {
            bool? answer = await App.container.Resolve<IMessageBoxService>().ShowAlert("Журнал", "Очистить журнал", "Да", "Нет");
            // Only an explicit false cancels, so a null answer still clears. This empties the
            // displayed list only, not any file.
            if (answer == false)
            { return; }
            LOGs?.Clear();
        }
        #endregion
        #region комманды удаления файла
        public ICommand ClearFilePressCommand
        {
            get
            {
                return _ClearFilePressCommand ??
                       (_ClearFilePressCommand = new Command(OnClearFilePressCommand));
            }
        }
        private async void OnClearFilePressCommand(object item)
        {
            bool? answer = await App.container.Resolve<IMessageBoxService>().ShowAlert("Журнал", "Очистить текущий файл журнала", "Да", "Нет");
            if (answer == false)
            { return; }
            // IFileHelper comes from DependencyService, so each platform supplies its own. A false
            // result from ClearDoc is reported in an alert.
            var helper = DependencyService.Get<IFileHelper>();
            if (!helper.ClearDoc(App.CurrentFile))
            {
                await App.container.Resolve<IMessageBoxService>().ShowAlert("Журнал", "Ошибка очистки текущего файла", "Да", (Action)null);
            }
        }
        #endregion
        #region комманда удаления всех файлов

        public ICommand ClearAllFilePressCommand
        {
            get
            {
                return _ClearALLPressCommand ??
                       (_ClearALLPressCommand = new Command(OnClearALLPressCommand));
            }
        }
        private async void OnClearALLPressCommand(object item)
        {
            bool? answer = await App.container.Resolve<IMessageBoxService>().ShowAlert("Журнал", "Удалить все Файлы журнала", "Да", "Нет");
            if (answer == false)
            { return; }
            var helper = DependencyService.Get<IFileHelper>();
            if (!helper.ClearDir())
            {
                await App.container.Resolve<IMessageBoxService>().ShowAlert("Журнал", "Ошибка очистки каталога с файлами", "Да", (Action)null);
            }
        }
        #endregion


        public LogPModel()
        {
          Title = "Консоль";
            MessagingCenter.Subscribe<object, Object>(this, EventPoolEnum.EventPoolAllowedEvents.LogMSG.ToString(), OnLogMSG);
        }

        private async void OnLogMSG(object senser, object arg)
        {
          // The payload is cast with as, so senders must pass a logMsg.
          await OnlogMSGT(senser, arg as logMsg);
        }
        private Task OnlogMSGT(object senser, logMsg arg)
        {
          // Moves the work off the sender's thread. OnlogMSG then posts it back to the main
          // thread, where every change to LOGs happens.
          return  Task.Run(() => { OnlogMSG(senser, arg); });
        }

        private void OnlogMSG(object senser, logMsg arg)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The list stores its own copy built from the incoming fields, not the sender's
                // object.
                logMsg newmsg = new logMsg(arg.level, arg.Dt, arg.Text);
                if (MaxCount != 0)
                {
                    switch (Compare())
                    {
                        case -3:
                            LOGs = new ObservableCollection<logMsg>();
                            LOGs.Add(newmsg);
                            break;
                        case -2:
                            {
                                if (WorkType == 0)
                                {
                                    LOGs.Add(newmsg);
                                }
                                if (WorkType == 1)
                                {
                                    LOGs.Insert(0, newmsg);
                                }
                                break;
                            }

                        case -1:
                            {
                                if (WorkType == 0)
                                {
                                    LOGs.Add(newmsg);
                                }
                                if (WorkType == 1)
                                {
                                    LOGs.Insert(0, newmsg);
                                }
                                break;
                            }
                        case 0:
                        case 1:
                            {
                                if (WorkType == 0)
                                {
                                    // Removes the oldest entries from the front until Count is
                                    // MaxCount - 1. With MaxCount 100 and 102 items, the loop runs
                                    // for i = 102, 101 and 100, leaving 99, and the Add brings the
                                    // count back to 100.
                                    for (int i = LOGs.Count; i >= MaxCount; i--)
                                    {
                                        LOGs.Remove(LOGs[0]);
                                    }
                                    LOGs.Add(newmsg);
                                }
                                if (WorkType == 1)
                                {
                                    // Removes the same number of entries, but from the end, since
                                    // the newest entries sit at the top. Count falls by one with
                                    // each pass, so LOGs[i - 1] is always the current last item.
                                    for (int i = LOGs.Count; i >= MaxCount; i--)
                                    {
                                        LOGs.Remove(LOGs[i - 1]);
                                    }
                                    LOGs.Insert(0, newmsg);
                                }

                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
                // Raised for every message because case -3 swaps in a new collection instance,
                // which bindings would not otherwise see.
                OnPropertyChanged(() => LOGs);

            });
        }

        /// <summary>
        /// Classifies LOGs against MaxCount: -3 when null, -2 when empty, -1 below the cap, 0 at it
        /// and 1 above it. The final -4 is reached only if none of those holds.
        /// </summary>
        private int Compare()
        {         
            if (LOGs == null)
            {
                return -3;
            }
            if (LOGs.Count == 0)
            {
                return -2;
            }
            if (LOGs.Count<MaxCount)
            {
                return -1;
            }
            if (LOGs.Count == MaxCount)
            {
                return 0;
            }
            if (LOGs.Count>MaxCount)
            {
                return 1;
            }
            return -4;
        }
    }
}
