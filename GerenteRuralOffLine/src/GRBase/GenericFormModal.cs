using System;
using System.Windows.Forms;
using Domain.selectable;

namespace GRBase.generico
{
    public abstract class GenericFormModal : Form
    {
        public abstract void AtribuiDataBindings();

        public void showWaitCursor()
        {
            Cursor = Cursors.WaitCursor;
        }

        public void showDefaultCursor()
        {
            Cursor = Cursors.Default;
        }

        public void showMessage(Exception e)
        {
            MessageBox.Show(this, e.Message, Text);
        }

        public bool Confirma(string mensagem)
        {
            return MessageBox.Show(this, mensagem, Text, MessageBoxButtons.YesNo) == DialogResult.Yes;
        }

        public void Fecha(bool ok)
        {
            DialogResult = ok ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }

        public SelectableItem SelecionaItem(string titulo, ExtendedSelectableList itens)
        {
            var lista = new ListBox { Dock = DockStyle.Fill };
            lista.Items.AddRange(itens.ToArray());
            var btOk = new Button { Dock = DockStyle.Bottom, Text = "Ok", DialogResult = DialogResult.OK };
            using (var form = new Form { Text = titulo, AcceptButton = btOk, StartPosition = FormStartPosition.CenterParent })
            {
                form.Controls.Add(lista);
                form.Controls.Add(btOk);
                return form.ShowDialog(this) == DialogResult.OK ? (SelectableItem)lista.SelectedItem : null;
            }
        }
    }
}
