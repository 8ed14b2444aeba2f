/*
 * Shows a list of containers handed over through Application.Current.Properties under the
 * ContainerList key. ExecuteLoadItemsCommand must be called to fill it, because the constructor
 * only starts an empty list.
 */
using VelriVan.Models.Proforma;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;

using Xamarin.Forms;

namespace VelriVan.ViewModels
{
    public class ContainerListView : BaseView
    {
        private ObservableCollection<ContainerList> _containerLists = new ObservableCollection<ContainerList>();

        public ObservableCollection<ContainerList> containerLists
        {
            get => _containerLists;
            set => SetProperty(ref _containerLists, value);
        }

        public ContainerListView()
        {
            containerLists = new ObservableCollection<ContainerList>();
        }

        public void ExecuteLoadItemsCommand()
        {
            try
            {
                // Emptied first, so when no list was handed over the view shows nothing rather
                // than the previous one.
                containerLists.Clear();

                if (Application.Current.Properties.ContainsKey("ContainerList"))
                {
                    // If the stored value is not a sequence of ContainerList, the cast gives null
                    // and the collection constructor throws. The catch then leaves the list empty.
                    var entry = Application.Current.Properties["ContainerList"] as System.Collections.Generic.IEnumerable<ContainerList>;
                    containerLists = new ObservableCollection<ContainerList>(entry);

                    // Removing the key means each handed-over list is read only once.
                    Application.Current.Properties.Remove("ContainerList");
                }

            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {

            }
        }
    }
}
