#region Directives

using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
#endregion

namespace ZalteVex.CentralGerenciamento.Controles.Editor
{
    public class PropertyGridEditor : PropertyGrid
    {
        /// <summary>
        /// This hides rather than overrides the base property, so the subscription logic runs only
        /// when the object is assigned through a PropertyGridEditor reference, not through a
        /// PropertyGrid reference.
        /// </summary>
        public new object SelectedObject
        {
            get => base.SelectedObject;
            set
            {
                // Comparing against the current object means reassigning the same object never
                // adds a second handler.
                if (value != null && value != base.SelectedObject && value is IClasseParaEdicao)
                {
                    ((IClasseParaEdicao) value).ListaDePropriedadesModificada += PropertyGridEditor_ListaDePropriedadesModificada;
                }

                if (base.SelectedObject != null && value != base.SelectedObject && base.SelectedObject is IClasseParaEdicao)
                {
                    ((IClasseParaEdicao) (base.SelectedObject)).ListaDePropriedadesModificada -= PropertyGridEditor_ListaDePropriedadesModificada;
                }
                // This runs even when the object is unchanged, which makes the grid query its
                // properties again.
                base.SelectedObject = value;
            }
        }

        private void PropertyGridEditor_ListaDePropriedadesModificada(object sender, EventArgs e)
        {
            // The base property is set directly, so the handler is not added again; the same object
            // handed over as a new selection makes the grid rebuild its list from PropriedadesPublicas
            // (SelectedObject skips an object the grid already shows).
            base.SelectedObjects = new[] { sender };
        }

        private System.ComponentModel.Container components;

        public PropertyGridEditor()
        {
        }
        protected override void Dispose(bool disposing)
        {
            // Letting go of the object also takes this grid's handler off it.
            if (disposing)
                SelectedObject = null;
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Used to create our own PropertyTab
        /// </summary>
        protected override PropertyTab CreatePropertyTab(Type tabType)
        {
            //Create a new instance of the DescritorDeClasse class and return it.
            // Every tab type the grid requests becomes a DescritorDeClasse, ignoring tabType.
            return new DescritorDeClasse();
        }
    }
    public class DescritorDeClasse : PropertyTab
    {
        /// <summary>
        /// Returns the public properties of the component, each under its category
        /// </summary>
        /// <param name="component"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public override PropertyDescriptorCollection GetProperties(object component, Attribute[] attributes)
        {
            PropertyDescriptorCollection propriedades;
            if (attributes != null)
                propriedades = TypeDescriptor.GetProperties(component, attributes);
            else
                propriedades = TypeDescriptor.GetProperties(component);

            var icomponent = (IClasseParaEdicao) component;
            // One slot per public property, in the order of PropriedadesPublicas; those not found stay
            // empty and are left out of the result.
            var listaParaRetorno = new PropertyDescriptor[icomponent.PropriedadesPublicas.Count];
            for (int i = 0; i < icomponent.PropriedadesPublicas.Count; i++)
            {
                // The true argument makes the name lookup ignore case.
                PropertyDescriptor propertyDescriptor = propriedades.Find(icomponent.PropriedadesPublicas[i].Name, true);
                if (propertyDescriptor != null)
                {
                    var lista = new List<Attribute>();
                    lista.Add(new CategoryAttribute(icomponent.PropriedadesPublicas[i].Category));
                    // The copy keeps the original descriptor's behaviour but takes the category
                    // declared in PropriedadesPublicas.
                    listaParaRetorno[i] = TypeDescriptor.CreateProperty(propertyDescriptor.ComponentType, propertyDescriptor, lista.ToArray());
                }
            }
            return new PropertyDescriptorCollection(Array.FindAll(listaParaRetorno, p => p != null));
        }

        public override PropertyDescriptorCollection GetProperties(object component)
        {
            return GetProperties(component, null);
        }
        /// <summary>
        /// This is the tab name displayed above your PropertyGrid
        /// </summary>
        public override string TabName
        {
            get
            {
                return "Properties";
            }
        }
        /// <summary>
        /// This is the image that is displayed above your property grid for the tab
        /// </summary>
        public override Bitmap Bitmap
        {
            get
            {
                // A blank 16x16 image is returned, and each read creates a new Bitmap.
                return new Bitmap(16, 16);
            }
        }
    }
}
