/*
 * Tests the admin sign-in form FrmLogon and the ZENLETECParam.UserLogon check behind it:
 * admin/admin works only until a password is stored, and a successful sign-in is remembered by the
 * next form. SignIn fills the two boxes, clicks OK and returns the messages the click showed.
 */
using System.Windows.Forms;
using CardLogonCommercial;
using MIREVIK.Param;
using Xunit;

public class LogonTests
{
    public LogonTests() => Screen.Reset();

    static FrmLogon SignIn(string name, string pwd, out System.Collections.Generic.List<string> messages)
    {
        FrmLogon logon = new FrmLogon(new ZENLETECParam());
        Screen.Show(logon);
        Screen.Find<TextBox>(logon, "edtUserName").Text = name;
        Screen.Find<TextBox>(logon, "edtUserPwd").Text = pwd;
        messages = Screen.Click(logon, "btnOK");
        return logon;
    }

    [Fact]
    public void WrongPasswordIsRefusedAndAdminAdminSignsInOnce()
    {
        FrmLogon logon = SignIn("admin", "wrong", out var messages);
        Assert.Equal(new[] { "密码或者用户名错误，登录失败" }, messages);
        Assert.NotEqual(DialogResult.OK, logon.DialogResult);
        // Before any successful sign-in the form shows the first-login hint naming the default
        // password.
        Assert.Equal("首次登录默认密码admin", Screen.Find<Label>(logon, "lbFirst").Text);
        logon.Close();

        logon = SignIn("admin", "admin", out messages);
        Assert.Empty(messages);
        Assert.Equal(DialogResult.OK, logon.DialogResult);
        logon.Close();

        // A new form after the successful sign-in prefills admin and leaves the hint empty.
        FrmLogon next = new FrmLogon(new ZENLETECParam());
        Screen.Show(next);
        Assert.Equal("admin", Screen.Find<TextBox>(next, "edtUserName").Text);
        Assert.Equal("", Screen.Find<Label>(next, "lbFirst").Text);
        next.Close();
    }

    [Fact]
    public void UserLogonAcceptsOnlyTheStoredPasswordAndAdminAdminUntilOneIsSet()
    {
        ZENLETECParam param = new ZENLETECParam();
        // UserLogon returns a positive number on success and 0 otherwise, an unknown user
        // included.
        Assert.True(param.UserLogon("admin", "admin") > 0);
        Assert.Equal(0, param.UserLogon("admin", "other"));
        Assert.Equal(0, param.UserLogon("guest", ""));

        param.ChangePwd("admin", "s3cret");
        // A fresh ZENLETECParam reads the password ChangePwd stored, so the default no longer
        // works.
        param = new ZENLETECParam();
        Assert.Equal(0, param.UserLogon("admin", "admin"));
        Assert.True(param.UserLogon("admin", "s3cret") > 0);
    }
}
