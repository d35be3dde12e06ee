// Upper-cases the text box that the key is typed into, once the key has been put in.
function ToUpper()
{
	var txtBox = window.event.target;
	setTimeout(function () { txtBox.value = txtBox.value.toUpperCase(); }, 0);
}

// Lets only letters and digits through.
function Text_NumAlphaKeyPress()
{
	var e = window.event;
	return /^[A-Za-z0-9]$/.test(String.fromCharCode(e.which || e.keyCode));
}
