/*
 * Holds a PreAdviseEmptyData and a PreAdviseExportData, each created up front so bindings have a
 * non-null target. Replacing either object raises change notification through SetProperty.
 */
using VelriVan.Models;
using VelriVan.Models.PreAdvise;
using VelriVan.Services;
using VelriVan.Services.Interface;
using Newtonsoft.Json;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelriVan.ViewModels
{
    public class PreAdviseView : BaseView
    {
        private PreAdviseEmptyData _preAdviseEmptyData = new PreAdviseEmptyData();
        public PreAdviseEmptyData preAdviseEmptyData { get { return _preAdviseEmptyData; } set { SetProperty(ref _preAdviseEmptyData, value); } }


        private PreAdviseExportData _preAdviseExportData = new PreAdviseExportData();
        public PreAdviseExportData preAdviseExportData { get { return _preAdviseExportData; } set { SetProperty(ref _preAdviseExportData, value); } }

        public PreAdviseView()
        {

        }
    }
}
