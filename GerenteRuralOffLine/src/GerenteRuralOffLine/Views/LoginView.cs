/*
 * WinForms login dialog that creates LoginViewModel with itself as the ILoginView. On Load it
 * binds the title and the name and password boxes to the view model. Ok (also the Enter key) calls
 * Submete, Sair (also Esc) cancels, and the link opens FEditaParametrosDeConexao modally.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GerenteRuralOffLine.Interfaces;
using GerenteRuralOffLine.ViewModels;
using GRBase.generico;
using Presentation.Infra.Context;

namespace GerenteRuralOffLine.Views
{
    public class LoginView : GenericFormModal, ILoginView
    {
        private readonly LoginViewModel viewModel;

        private IContainer components;
        private Button btOk;
        private Button btSair;
        private GroupBox groupBox1;
        private Label label2;
        private TextBox tbSenha;
        private Label label1;
        private TextBox tbNome;
        private LinkLabel lbAlterarParametros;
        private Panel panel1;

        public LoginView()
        {
            InitializeComponent();
            // Created after the controls exist; its constructor runs Context.Inicializa.
            viewModel = new LoginViewModel(this);
        }

        /// <summary>
        /// Called from Load, so the bindings first read their values once the form is being shown.
        /// </summary>
        public override void AtribuiDataBindings()
        {
            DataBindings.Add("Text", viewModel, "NomeDoAplicativo");
            tbNome.DataBindings.Add("Text", viewModel, "Nome");
            tbSenha.DataBindings.Add("Text", viewModel, "Senha");
        }

        private void LoginView_Load(object sender, EventArgs e)
        {
            AtribuiDataBindings();
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            viewModel.Submete();
        }

        private void lbAlterarParametros_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The using block disposes the dialog after it closes.
            using (var form = new FEditaParametrosDeConexao())
                form.ShowDialog();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// The name box forces upper case and the password box lower case, both limited to 40
        /// characters.
        /// </summary>
        private void InitializeComponent()
        {
            btOk = new Button();
            btSair = new Button();
            groupBox1 = new GroupBox();
            label2 = new Label();
            tbSenha = new TextBox();
            label1 = new Label();
            tbNome = new TextBox();
            lbAlterarParametros = new LinkLabel();
            panel1 = new Panel();
            groupBox1.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // btOk
            // 
            btOk.Location = new Point(195, 100);
            btOk.Name = "btOk";
            btOk.Size = new Size(75, 23);
            btOk.TabIndex = 1;
            btOk.Text = "Ok";
            btOk.UseVisualStyleBackColor = true;
            btOk.Click += new EventHandler(btOk_Click);
            // 
            // btSair
            // 
            btSair.DialogResult = DialogResult.Cancel;
            btSair.Location = new Point(276, 100);
            btSair.Name = "btSair";
            btSair.Size = new Size(75, 23);
            btSair.TabIndex = 2;
            btSair.Text = "Sair";
            btSair.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(tbSenha);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(tbNome);
            groupBox1.Location = new Point(11, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(340, 82);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(30, 49);
            label2.Name = "label2";
            label2.Size = new Size(41, 13);
            label2.TabIndex = 2;
            label2.Text = "Senha:";
            // 
            // tbSenha
            // 
            tbSenha.CharacterCasing = CharacterCasing.Lower;
            tbSenha.Location = new Point(77, 46);
            tbSenha.MaxLength = 40;
            tbSenha.Name = "tbSenha";
            tbSenha.PasswordChar = '*';
            tbSenha.Size = new Size(243, 21);
            tbSenha.TabIndex = 3;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(33, 23);
            label1.Name = "label1";
            label1.Size = new Size(38, 13);
            label1.TabIndex = 0;
            label1.Text = "Nome:";
            // 
            // tbNome
            // 
            tbNome.CharacterCasing = CharacterCasing.Upper;
            tbNome.Location = new Point(77, 20);
            tbNome.MaxLength = 40;
            tbNome.Name = "tbNome";
            tbNome.Size = new Size(243, 21);
            tbNome.TabIndex = 1;
            // 
            // lbAlterarParametros
            // 
            lbAlterarParametros.AutoSize = true;
            lbAlterarParametros.Location = new Point(8, 97);
            lbAlterarParametros.Name = "lbAlterarParametros";
            lbAlterarParametros.Size = new Size(157, 13);
            lbAlterarParametros.TabIndex = 3;
            lbAlterarParametros.TabStop = true;
            lbAlterarParametros.Text = "Alterar parâmetros de conexão";
            lbAlterarParametros.LinkClicked += new LinkLabelLinkClickedEventHandler(lbAlterarParametros_LinkClicked);
            // 
            // panel1
            // 
            panel1.Controls.Add(groupBox1);
            panel1.Controls.Add(lbAlterarParametros);
            panel1.Controls.Add(btSair);
            panel1.Controls.Add(btOk);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(364, 133);
            panel1.TabIndex = 0;
            // 
            // LoginView
            // 
            AcceptButton = btOk;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btSair;
            ClientSize = new Size(364, 133);
            Controls.Add(panel1);
            Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            FormBorderStyle = FormBorderStyle.FixedDialog;
            IsMdiContainer = true;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FLogin";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Login";
            Load += new EventHandler(LoginView_Load);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
