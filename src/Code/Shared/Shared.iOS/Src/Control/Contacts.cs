/*
 * Lets the user pick one person from the device address book and reports the result through the
 * shared ContactAction callback. Open checks authorization first. Denied, restricted or
 * unrecognized states report (null, null) at once. An undetermined state asks for access and then
 * presents the picker on the main thread. An authorized state presents the picker directly. The
 * picker's handlers then report a name and phone number, or (null, null) on cancel.
 */
using System;
using AddressBook;
using AddressBookUI;
using Foundation;
using UIKit;

namespace Shared
{
    public static class Contacts
    {
        /// <summary>
        /// Receives (name, phone) for a picked person, or (null, null) when access is refused, the
        /// picker is cancelled or the status is unrecognized; being static, only the last assigned
        /// handler is called.
        /// </summary>
        public static Action<string,string> ContactAction;
        
        /// <summary>
        /// 打开。
        /// </summary>

        public static void Open()
        {
            NSError MError;
            ABAuthorizationStatus asStatus = ABAddressBook.GetAuthorizationStatus();
            if (asStatus == ABAuthorizationStatus.Denied || asStatus == ABAuthorizationStatus.Restricted)
            {
                ContactAction?.Invoke(null,null);
                return;
            }

            if (asStatus == ABAuthorizationStatus.NotDetermined)
            {//不知道是否授权过
                var addressBook = ABAddressBook.Create(out MError);
                // The access reply is marshalled to the main thread before the picker is presented
                // on BaseViewController.Instance.
                addressBook.RequestAccess((b, ee) =>
                {
                    Application.RunOnMainThread(() =>
                    {
                        if (b) //授权成功的情况下
                        {
                            var mPeoplePickerNavigationController = new ABPeoplePickerNavigationController();
                            mPeoplePickerNavigationController.Cancelled += Picker_Cancelled;
                            mPeoplePickerNavigationController.SelectPerson2 += Picker_SelectPerson2;
                            BaseViewController.Instance.PresentViewController(mPeoplePickerNavigationController, true,
                                null);
                        }
                        else
                        {
                            ContactAction?.Invoke(null,null); //内存如果已经删除了。
                        }
                    });
                });

                return;
            }

            if (asStatus == ABAuthorizationStatus.Authorized)
            {
                var mPeoplePickerNavigationController = new ABPeoplePickerNavigationController();
                mPeoplePickerNavigationController.Cancelled += Picker_Cancelled;
                mPeoplePickerNavigationController.SelectPerson2 += Picker_SelectPerson2;
                BaseViewController.Instance.PresentViewController(mPeoplePickerNavigationController, true,
                    null);
                return;
            }
                ContactAction?.Invoke(null,null);
        }

        private static void Picker_SelectPerson2(object sender, ABPeoplePickerSelectPerson2EventArgs e)
        {
            string mPhone = "";
            var per = e.Person;
           
            // Keeps only the first non-empty number; hyphens become spaces and all spaces are then
            // dropped, so "138-0013 8000" becomes "13800138000".
            foreach (var item in per.GetPhones())
            {
                if (!string.IsNullOrEmpty(item.Value))
                {
                    mPhone = item.Value.Replace("-", " ").Replace(" ", "");
                    break;
                }
            }

            // Surname comes first, and Trim removes the joining space when a part is missing, so a
            // first name "Tom" alone yields "Tom".
            ContactAction?.Invoke((per.LastName + " " + per.FirstName).Trim(' '), mPhone);

        }

        private static void Picker_Cancelled(object sender, EventArgs e)
        {
            ContactAction?.Invoke(null,null);
        }

    }
}
