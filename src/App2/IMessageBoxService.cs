using System;
using System.Threading.Tasks;

namespace App2
{
    public interface IMessageBoxService
    {
        // Нужно передавать событие, т.к. в случае с использованием другого пакета вывода меню 
                                         // мы должны получать по нажатию какого действия мы закрыли меню,
                                         // т.к. мы можем работать не только с нажатиями кнопок, а также событиями жестов и т.д
        Task ShowAlert(string title, string message,string Buttonname, System.Action onClosed = null);
        /// <summary>
        /// Returns whether accept or cancel was chosen, and null when neither applies.
        /// </summary>
        Task <Boolean?> ShowAlert(string title, string message,string accept,string cansel);
        void ShowAlert(string title, string message, System.Action onClosed = null);
        /// <summary>
        /// Returns the index of the chosen action sheet button.
        /// </summary>
        Task<int> ShowActionSheet(string title,string cancel, string destruction, string[] buttons=null);
    }
}
