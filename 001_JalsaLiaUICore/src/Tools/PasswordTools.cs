/*
 * Shows a password dialog, either for editing or for checking a password, and returns the outcome.
 * ShowTool seeds a PasswordAuthentication from the caller's context and builds the view model
 * through the given factory. It copies optional settings onto the view model, then shows a new
 * dialog with that view model as DataContext. If the dialog is not accepted, the result keeps the
 * caller's password with Status false.
 */
using System;
using JalsaLia.UI.Core.Tools.Password;
using TalbeRel.Authentication;
using System.Windows;

namespace JalsaLia.UI.Core.Tools
{
	public static class PasswordTools
	{
		public static PasswordToolResult ShowEditTool(PasswordToolCtx ctx)
		{
			return ShowTool<PasswordEditVM, PasswordEditDialog>(ctx, auth => new PasswordEditVM(auth));
		}

		public static PasswordToolResult ShowAuthTool(PasswordToolCtx ctx)
		{
			return ShowTool<PasswordAuthVM, PasswordAuthDialog>(ctx, auth => new PasswordAuthVM(auth));
		}

		/// <summary>
		/// VM is built by ctor from the prepared auth object, so it sees the stored password and
		/// any custom hash callback. DLG needs a parameterless constructor.
		/// </summary>
		private static PasswordToolResult ShowTool<VM, DLG>(PasswordToolCtx ctx, Func<PasswordAuthentication, VM> ctor)
			where VM : PasswordBaseVM
			where DLG : Window, new()
		{

			var result = new PasswordToolResult()
			{
				PasswordType = ctx.PasswordType,
				Password = ctx.Password,
				Status = false
			};

			var auth = new PasswordAuthentication();

			if (ctx.CreateHashString != null)
			{
				// Set before the password is loaded, so SetPassword and the later hashing both use
				// the caller's callback.
				auth.CreateHashString = ctx.CreateHashString;
			}

			if (!string.IsNullOrEmpty(ctx.Password))
			{
				// A PlainText value goes through SetPassword; any other type is taken as an already
				// hashed value.
				if (ctx.PasswordType == EnumPasswordType.PlainText)
				{
					auth.SetPassword(ctx.Password);
				}
				else
				{
					auth.HashedPassword = ctx.Password;
				}
			}

			VM vm = ctor(auth);

			if (!string.IsNullOrEmpty(ctx.Tilte))
			{
				vm.Title = ctx.Tilte;
			}

			if (!string.IsNullOrEmpty(ctx.Message))
			{
				vm.Message = ctx.Message;
			}


			if (ctx.ExtendCheck != null)
			{
				// Optional settings are copied only when given; otherwise the view model keeps its
				// own defaults.
				vm.ExtendCheck = ctx.ExtendCheck;
			}

			vm.IsShowPassword = ctx.IsShowPassword;

			var dlg = new DLG();
			dlg.DataContext = vm;

			if (dlg.ShowDialog() == true)
			{
				// On OK, PlainText returns the typed text. Other types pass it through auth and return
				// HashedPassword, keeping the caller's password type.
				if (result.PasswordType == EnumPasswordType.PlainText)
				{
					result.Password = vm.InputPassword;
				}
				else
				{
					auth.SetPassword(vm.InputPassword);
					result.Password = auth.HashedPassword;
				}
				// Status true marks that Password holds the newly entered value.
				result.Status = true;
			}
			return result;

		}
	}

	public class PasswordToolResult
	{
		public bool Status { get; set; }
		public EnumPasswordType PasswordType { get; set; }
		public string Password { get; set; }
	}

	/// <summary>
	/// Input for PasswordTools. The title, message and both callbacks are optional.
	/// </summary>
	public class PasswordToolCtx
	{
		public PasswordToolCtx(EnumPasswordType passwordType, string password)
		{
			this.PasswordType = passwordType;
			this.Password = password;
			this.IsShowPassword = false;
		}

		public string Tilte { get; set; }
		public string Message { get; set; }
		public bool IsShowPassword { get; set; }
		public EnumPasswordType PasswordType { get; set; }
		public string Password { get; set; }

		public ExtendCheckCallback ExtendCheck;
		public CreateHashStringCallback CreateHashString;
	}
}
