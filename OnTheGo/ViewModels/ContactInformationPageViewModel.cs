/*
 * Backs a contact-details form. The constructor copies the current Member's name, business, phone
 * and email into editable fields, and IsDirty compares those fields back to Member. UpdateUser
 * first sends email and phone in a user request and, on success, replaces App.Member. It then
 * sends the business name in an account request, but only when it differs from the account name.
 * On either error it clears IsLoading, shows the response message through App.Error, and returns
 * false.
 */
using System;
using System.Threading.Tasks;
using OnTheGo.Models;
using BribeRa.Mobile.WebServices.Models;

namespace OnTheGo.ViewModels
{
    public class ContactInformationPageViewModel : OnTheGoV4WebServiceViewModel
    {
        private string firstName;
        private string business;
        private string phone;
        private string email;

        public string FirstName
        {
            get => firstName;
            set => firstName = value;
        }

        public string BusinessName
        {
            get => business;
            set => business = value;
        }

        public string PhoneNumber
        {
            get => phone;
            set => phone = value;
        }

        public string Email
        {
            get => email;
            set => email = value;
        }

        /// <summary>
        /// Uses string.Equals, so two nulls count as unchanged, but an empty field against a null
        /// member value counts as dirty (for example, phone "" vs Member.Phone null).
        /// </summary>
        public bool IsDirty => !string.Equals(firstName, Member.Name) ||
            !string.Equals(business, Member.Account.Name) ||
            !string.Equals(phone, Member.Phone) ||
            !string.Equals(email, Member.Email);

        public ContactInformationPageViewModel()
        {
            // Member and Member.Account must be non-null when the view model is constructed,
            // because both are dereferenced here.
            firstName = Member.Name;
            business = Member.Account.Name;
            phone = Member.Phone;
            email = Member.Email;
        }

        public async Task<bool> UpdateUser()
        {
            IsLoading = true;

            // update user
            var userRequest = new UserRequest { Id = this.Member.Id };
            userRequest.Email = this.Email;
            userRequest.Phone = this.PhoneNumber;
            // Only the member Id, email and phone go into this request. The first name and
            // business name are not part of it.
            Member response = await PutJson<Member>("https://api.service-cloud.example/user", userRequest, nameof(UpdateUser));

            if (!response.IsError)
            {
                App.Member = response;
            }
            else
            {
                IsLoading = false;

                App.Error(response.Message);
                // Returning here skips the account step, so after a failed user update the
                // business name is not sent.
                return false;
            }

            // update account

            if (!string.Equals(this.BusinessName, this.Member.Account.Name))
            {
                // Reached only when the business name differs from Member.Account.Name, so an
                // unchanged name makes no second request.
                var accountRequest = new UserAccountRequest { Id = this.Member.Account.Id };
                accountRequest.Company = this.BusinessName;
                MemberAccount acctResponse = await PutJson<MemberAccount>("https://api.service-cloud.example/account", accountRequest, nameof(UpdateUser));

                if (!acctResponse.IsError)
                {
                    this.Member.Account = acctResponse;
                }
                else
                {
                    IsLoading = false;

                    App.Error(acctResponse.Message);
                    return false;
                }
            }

            IsLoading = false;
            return true;
        }
    }
}
