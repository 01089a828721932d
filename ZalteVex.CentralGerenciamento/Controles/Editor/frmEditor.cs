/*
 * Keeps a collection of Propriedade entries (each a name and a category) keyed by name, and a
 * dialog that shows any object in a property grid. ListaDePropriedades stores each entry under its
 * Name at the moment it is added. Callers set the dialog's Objeto before ShowDialog and read the
 * same instance afterwards.
 */
using ZalteVex.Persistencia;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZalteVex.CentralGerenciamento.Controles.Editor
{
    public class ListaDePropriedades: System.Collections.Specialized.NameObjectCollectionBase
    {
        public void Add(object value)
        {
            // The cast throws InvalidCastException for anything but a Propriedade. The key is read
            // from Name only here, so renaming an entry later does not re-key it.
            this.BaseAdd(((Propriedade)value).Name, value);
        }
        public void Remove(string key)
        {
            this.BaseRemove(key);
        }
        public void Remove(int index)
        {
            this.BaseRemoveAt(index);
        }
        public void Clear()
        {
            this.BaseClear();
        }
        public Propriedade this[string key]
        {
            get { return (Propriedade)this.BaseGet(key); }
            // Setting by key replaces the first entry with that key, or adds a new one if the key
            // is absent.
            set { this.BaseSet(key, value); }
        }
        public Propriedade this[int indice]
        {
            get { return (Propriedade)this.BaseGet(indice); }
            set { this.BaseSet(indice, value); }
        }
    }
    public class Propriedade
    {
        private string name = string.Empty;
        private string category = string.Empty;

        public Propriedade(){ }
        public Propriedade(string pname, string pcat)
        {
            this.name = pname;
            this.category = pcat;
        }
        public string Name
        {
            get 
            {
                return this.name;
            }
            set 
            {
                this.name = value;
            }
        }

        public string Category
        {
            get
            {
                return this.category;
            }
            set
            {
                this.category = value;
            }
        }
    }
}
namespace ZalteVex.CentralGerenciamento.Controles.Editor
{
    /// <summary>
    /// Edits a checkout or branch definition in a property grid. The grid changes the object in
    /// place; OK closes with DialogResult.OK and the caller decides what to keep.
    /// </summary>
    public partial class frmEditor : Form
    {
        public frmEditor()
        {
            InitializeComponent();
        }

        public object Objeto
        {
            get { return pgdEditor.SelectedObject; }
            // The grid writes user changes straight into the assigned object, so a cancelled
            // dialog does not undo anything by itself.
            set { pgdEditor.SelectedObject = value; }
        }
    }
}
