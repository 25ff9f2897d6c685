/*
 * Wraps A-card lookups and validation as server calls. Each method copies its arguments into a
 * request object, sends it through ApiClient.Dispatch and returns the response's Content. Any
 * exception during dispatch or while reading Content is caught. It is then shown to the user in an
 * alert on the current main page, with the full exception text, and turned into a null result. No
 * state is kept between calls, so the methods can run in any order, but every caller must treat
 * null as a failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelvoFen;
using PelvoFen.Models;
using PelvoFen.Services;
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.API.Requests;
using Newtonsoft.Json;

namespace PelvoFen.Helpers
{
    public class ACardHelper
    {
        /// <summary>
        /// Sends the A-card number, PO number and IntlPart together as one billing query. The three
        /// strings are passed through as given, with no check for null or empty values.
        /// </summary>
        public async Task<GetAcardBillingResponse> SearchACard(string aCardNumber, string poNumber, string intlPart)
        {
            var apiRequest = new GetAcardBillingRequest()
            {
                Acard = aCardNumber,
                IntlPart = intlPart,
                PONum = poNumber
            };
            try
            {
                var response = await ApiClient.Dispatch(apiRequest);
                return response.Content;
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error - SearchACard", ex.ToString(), "Ok");
                return (null);
            }
        }
        /// <summary>
        /// Takes the same three search fields as SearchACard but sends them as a request for time
        /// studies awaiting review, so the result is that response type.
        /// </summary>
        public async Task<GetTimestudiesForReviewResponse> SearchACardForTimestudies(string aCardNumber, string poNumber, string intlPart)
        {
            var apiRequest = new GetTimestudiesForReviewRequest()
            {
                Acard = aCardNumber,
                IntlPart = intlPart,
                PONum = poNumber
            };
            try
            {
                var response = await ApiClient.Dispatch(apiRequest);
                return response.Content;
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error - SearchACard", ex.ToString(), "Ok");
                return (null);
            }
        }
        /// <summary>
        /// Validates several A-cards in one call by sending the whole list as the request's param.
        /// ValidateACardString sends a single string instead and yields the same ValidatedACards
        /// result.
        /// </summary>
        public async Task<ValidatedACards> ValidateACardArray(List<string> acards)
        {
            var apiRequest = new ValidateACardFullArrayRequest()
            {
                param = acards
            };
            try
            {
                var response = await ApiClient.Dispatch(apiRequest);
                return response.Content;
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error - ValidateACardArray", ex.ToString(), "Ok");
                return (null);
            }
        }

        public async Task<ValidatedACards> ValidateACardString(string acards)
        {
            var apiRequest = new ValidateACardFullStringRequest()
            {
                param = acards
            };
            try
            {
                var response = await ApiClient.Dispatch(apiRequest);
                return response.Content;
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error - ValidateACardString", ex.ToString(), "Ok");
                return (null);
            }
        }
    }
}
